/*
 * Moves the character with an on-screen joystick. The stick direction is turned by the camera's
 * yaw into a nearby target, which the base controller walks toward on each tick.
 */
using GameCore.Data;
using GameCore.Tools;
using GameCore.UI.Map;
using UnityEngine;

namespace GameCore.Common.Game.Controller.Player
{
    public class PlayerJoystickController : MoveController
    {
        UIJoyStick joystick;

        protected override void Awake()
        {
            joystick = UIMap.inst.joystick;
            joystick.SetActiveSafe(true);

            base.Awake();

            GoToButton.controller = this;
        }

        protected override void FixedUpdate()
        {
            if (character == null || character.avatar == null)
            {
                return;
            }

            // Returns before base.FixedUpdate, so no Move action is sent while the character is
            // recovering, stunned, hanged or dead.
            if (character.state.recovery.value > 0f || character.playerObject.CheckState(PlayerState.Stunned, PlayerState.Hanged, PlayerState.Dead))
            {
                return;
            }

            var touchPosition = joystick.GetTouchPosition;
            if (touchPosition.magnitude > 0f)
            {
                var angle = Level.instance.cameraController.dynamicCamera.transform.eulerAngles.y;
                // Stick y is inverted and the offset is turned by the camera's yaw, so the
                // direction follows the current view.
                var point = new Point(touchPosition.x, -touchPosition.y).Rotate(angle);

                Stop();
                _currentTarget = character.state.position.value + point;
            }
            else if (nextAbility == null)
            {
                // With the stick released and no pending ability, the target becomes the current
                // position, which gives a zero move vector. A pending ability keeps its path.
                Stop();
                _currentTarget = character.state.position.value;
            }
            
            base.FixedUpdate();
        }

        private void OnDestroy()
        {
            joystick.SetActiveSafe(false);
            joystick = null;
        }
    }
}
