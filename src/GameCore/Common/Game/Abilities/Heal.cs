/*
 * Heals another survivor who is Wounded or on Adrenaline and not busy. Each frame while Check
 * holds, the target's healProgress grows by a delta scaled by duration and the carrier's
 * "heal.duration" modifier. Reaching 1 sends a statistic; for partial progress by the local
 * player, HealAction.UserUseAction runs. The run is done once the target is Normal.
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

    public class Heal : BaseAbility
    {
        public Heal(AbilityData data) : base(data) { }

        public override ICell<float> GetProgressCell(IMapObject target) { return ((PlayerObject)target).healProgress; }

		protected override IEnumerator ProcessInner()
		{
			ActionManager.Do(carrier, ActionManager.PlayerAction.SetActivity, PlayerActivity.Heal);
			while (Check(true))
			{
				var player = (PlayerObject)target;
				// Example: duration 8 with modifier 1.5 means 12 seconds of frames to fill from 0
				// to 1.
				var delta = Time.deltaTime / (duration * carrier.GetModifier("heal.duration", 1));
				carrier.abilityProgressDeltaStream.Send(this, delta);
				// Progress only advances below 1; the loop ends when Check fails, for example once
				// the target leaves its wounded states.
				if (player.healProgress.value < 1)
				{
					player.HealByCharacter(carrier, delta);
					ActionManager.Act(this.carrier, this.target, ActionManager.PlayerAction.Heal);
                    if (player.healProgress.value >= 1)
                    {
                        if (player.isOurPlayerObject) StatisticRequest.Send(StatisticRequest.TYPE.HEAL_SELF);
                        else if (HealAction.CheckUserUseAction(player)) StatisticRequest.Send(StatisticRequest.TYPE.HEAL_OTHER);
                    }
                    else if (carrier.isOurPlayerObject && player != carrier)
                        HealAction.UserUseAction(player);
				}
				yield return new WaitForEndOfFrame();
			}
		}

        /// <summary>
        /// Boosts the current target's heal progress and runs its speed-up check with 0.015.
        /// </summary>
        protected override void SpeedUp(float delta, float visualDelta = 0)
        {
            var player = (PlayerObject)target;
            if (player != null)
            {
                player.HealByCharacter(carrier, delta, visualDelta);
                player.HealSpeedUpCheck(carrier, 0.015f);
            }
        }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            var player = (PlayerObject)target;
            if (player.timerHealSelf > 0 || player.healBlocked > 0) return false;
            // Either Wounded or Adrenaline is accepted, and timerHealSelf or healBlocked above
            // zero rejects the target first.
            return base.CheckTarget(player, checkDistance) && player != this.carrier && !player.isBusy && player.CheckState(PlayerState.Wounded, PlayerState.Adrenaline);
        }
        public override bool CheckDone(IMapObject target)
        {
            var player = (PlayerObject)target;
            return base.CheckDone(target) && player.CheckState(PlayerState.Normal);
        }

        protected override List<IMapObject> GetTargets()
        {
			return GameLogic.survivors.ConvertAll<IMapObject>(val => val);
        }
    }
}
