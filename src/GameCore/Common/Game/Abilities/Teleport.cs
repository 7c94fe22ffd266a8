/*
 * Lifts a stunned survivor by filling their teleport progress over the ability's duration while
 * Check holds. Each frame adds deltaTime divided by duration and signals the progress stream. Once
 * progress passes 1, the survivor takes a Damage input, progress resets to zero, and the loop goes
 * on. The work is done when the survivor is Hanged.
 */
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.Common.Game.Abilities
{
    public class Teleport : BaseAbility
    {
        public Teleport(AbilityData data) : base(data) {}

        public override ICell<float> GetProgressCell(IMapObject target)
        {
            return ((PlayerObject)target).teleportProgress;
        }

        protected override IEnumerator ProcessInner()
        {
            Recover();
            var player = (PlayerObject)target;

            carrier.specialActionStream.Send("Evil Lift");

            while (Check())
            {
                if (player.teleportProgress.value <= 1)
                {
                    // With duration 4 at 60 frames per second, each frame adds about 0.0042, so
                    // progress passes 1 after roughly 240 frames.
                    player.teleportProgress.value += Time.deltaTime / duration;
                    player.teleportProgressStream.Send(true);
                    yield return null;
                }
                else
                {
                    // This branch does not yield, so the reset and the next progress step happen
                    // in the same frame.
                    ActionManager.Input(carrier, player, ActionManager.PlayerAction.Damage, false);
                    player.teleportProgress.value = 0;
                }
            }
        }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            var player = (PlayerObject)target;
            return base.CheckTarget(target, checkDistance) && player.CheckState(PlayerState.Stunned);
        }

        public override bool CheckDone(IMapObject target)
        {
            var player = (PlayerObject)target;
            return base.CheckDone(target) && player.CheckState(PlayerState.Hanged);
        }

        protected override List<IMapObject> GetTargets()
        {
            return GameLogic.survivors.ConvertAll<IMapObject>(val => val);
        }
    }
}
