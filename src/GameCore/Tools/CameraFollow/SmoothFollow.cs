/*
 * Eases this object toward a character's position on every physics step and, when rotate is on,
 * turns its y angle toward the character's state rotation plus 90 degrees.
 */
using UnityEngine;

namespace GameCore.Tools.CameraFollow
{
    [AddComponentMenu("Camera Control/Smooth Follow")]
    public class SmoothFollow : MonoBehaviour
    {
        public GameCore.Common.Game.CharController target;

        public bool rotate = false;

        public float moveDamping = 10.0f;
        public float rotationDamping = 0.2f;

        private void FixedUpdate()
        {
            if (!target)
            {
                return;
            }

            var currentPos = transform.position;
            var targetPos = target.transform.position;

            // Moves a fraction moveDamping * deltaTime of the remaining gap each step; with 10 and
            // a 0.02 fixed step that is 20 percent, so the camera trails and settles instead of
            // snapping.
            transform.position = Vector3.Lerp(currentPos, targetPos, moveDamping * Time.deltaTime);

            if (!rotate)
            {
                return;
            }

            var currentAngle = transform.localEulerAngles;
            var targetAngle = target.state.rotation.value + 90;
            // LerpAngle takes the short way around 360 degrees, so going from 350 to 10 turns 20
            // degrees rather than 340.
            currentAngle.y = Mathf.LerpAngle(currentAngle.y, targetAngle, rotationDamping * Time.deltaTime);

            transform.localEulerAngles = currentAngle;
        }
    }
}
