/*
 * Keeps this object on the target character each physics tick, matching its position and setting
 * its yaw to the character's rotation plus 90 degrees.
 */
using UnityEngine;
using GameCore.Data;
using GameCore.Tools;

namespace GameCore.Common.Game
{
    public class FollowPlayerController : MonoBehaviour
    {
        public CharController target;

        void FixedUpdate()
        {
            if (!target)
            {
                return;
            }

            transform.position = target.transform.position;

            var euler = transform.localEulerAngles;
            euler.y = target.state.rotation.value + 90;
            transform.localEulerAngles = euler;
        }
    }
}
