/*
 * Turns animation footstep events into Step records and sends them to the level's step channel.
 * Each record holds the player's state, the game time, the foot position and the rotation. Init
 * must run before Step, because Step reads the animator and player cached there.
 */
using UnityEngine;
using GameCore.Common;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Enums;
using GameCore.Server.Game;
using GameCore.Tools;

namespace GameCore.Common.Game
{
    public class StepController : MonoBehaviour
    {
        private AnimationController _animator;
        private PlayerObject _player;

        public void Init(AnimationController animator)
        {
            _animator = animator;
            _player = animator.character.playerObject;
        }

        public void Step(int offset)
        {
            // A negative offset picks the left foot; zero or positive picks the right foot. Only a
            // positive offset sets flip, so zero gives an unflipped right step.
            var foot = offset >= 0 ? _animator.footRight : _animator.footLeft;

            var step = new Step
            {
                player = _player,
                state = _player.state.state.value,
                time = GameLogic.gameTimer.time.value,
                position = foot.position.ConvertTopDownTo2D(),
                rotation = _player.state.rotation.value,
                flip = offset > 0
            };

            Level.instance.steps.Send(step);
        }
    }
}
