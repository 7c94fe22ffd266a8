/*
 * Tap-to-move controller: it adds an InputController that feeds touch or mouse points into the
 * base path following.
 */
using UnityEngine;

namespace GameCore.Common.Game.Controller.Player
{
    public class PlayerTouchController : MoveController
    {
        protected override void Awake()
        {
            base.Awake();

            gameObject.AddComponent<InputController>();
        }

        protected override void FixedUpdate()
        {
            if (character == null || character.avatar == null)
            {
                return;
            }

            base.FixedUpdate();
        }
    }
}
