/*
 * Frees a hanged survivor other than the carrier. Each frame while Check holds, the target's
 * freeProgress grows by a delta scaled by duration and the carrier's "free.duration" modifier.
 * When progress reaches 1, a statistic is sent; for partial progress by the local player,
 * FreeAction.UserUseAction runs. The run counts as done once the target is Wounded.
 */
namespace GameCore.Common.Game.Abilities
{
	using global::Net;
	using GameCore.Data;
	using GameCore.Data.Pools;
	using GameCore.Server.Game;
	using GameCore.Server.Game.Actions;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

    public class Free : BaseAbility
    {
        public Free(AbilityData data) : base(data) { }

        public override ICell<float> GetProgressCell(IMapObject target) { return ((PlayerObject)target).freeProgress; }

		protected override IEnumerator ProcessInner()
		{
			ActionManager.Do(carrier, ActionManager.PlayerAction.SetActivity, PlayerActivity.Free);
			while (Check(true))
			{
				var player = (PlayerObject)target;
				// Example: duration 4, modifier 1 and a 60 fps frame of about 0.0167 s give about
				// 0.0042 per frame, so about 4 seconds to fill.
				var delta = Time.deltaTime / (duration * carrier.GetModifier("free.duration", 1));
				carrier.abilityProgressDeltaStream.Send(this, delta);
				// Progress only advances below 1, but the loop keeps running until Check fails.
				if (player.freeProgress.value < 1)
				{
					player.FreeByCharacter(carrier, delta);
					ActionManager.Act(this.carrier, this.target, ActionManager.PlayerAction.Free);
                    // The check runs in the same frame the threshold is crossed.
                    if (player.freeProgress.value >= 1)
                    {
                        if (player.isOurPlayerObject) StatisticRequest.Send(StatisticRequest.TYPE.FREE_SELF);
                        else if (FreeAction.CheckUserUseAction(player)) StatisticRequest.Send(StatisticRequest.TYPE.FREE_OTHER);
                    }
                    else if (carrier.isOurPlayerObject && player != carrier)
                        FreeAction.UserUseAction(player);
				}
				yield return new WaitForEndOfFrame();
			}
		}

        /// <summary>
        /// Boosts the current target's progress and runs its speed-up check with 0.015.
        /// </summary>
        protected override void SpeedUp(float delta, float visualDelta = 0)
        {
            var player = (PlayerObject)target;
            if (player != null)
            {
                player.FreeByCharacter(carrier, delta, visualDelta);
                player.FreeSpeedUpCheck(carrier, 0.015f);
            }
        }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            var player = (PlayerObject)target;
            // These blocks reject the target before the range check; the target must be a
            // PlayerObject because of the cast.
            if (player.timerHealSelf > 0 || player.freeBlocked > 0) return false;
            return base.CheckTarget(player, checkDistance) && player != this.carrier && !player.moved.value && player.CheckState(PlayerState.Hanged);
        }
        public override bool CheckDone(IMapObject target)
        {
            var player = (PlayerObject)target;
            return base.CheckDone(target) && player.CheckState(PlayerState.Wounded);
        }

        protected override List<IMapObject> GetTargets()
        {
			return GameLogic.survivors.ConvertAll<IMapObject>(val => val);
        }
    }
}
