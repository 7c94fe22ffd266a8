/*
 * Repairs generators, and only while the power is off. Each frame while Check holds,
 * RepairByCharacter adds a delta scaled by duration and the carrier's "repair.duration" modifier.
 * When the generator reports repaired, a REPAIR statistic is sent for the local player if the
 * reward check passes. CheckTarget then rejects the repaired generator, which ends the loop, and
 * the same state marks the run as done.
 */
namespace GameCore.Common.Game.Abilities
{
    using global::Net;
    using GameCore.Data;
	using GameCore.Data.MapObjects;
	using GameCore.Data.Pools;
	using GameCore.Server.Game;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	public class Repair : BaseAbility
	{
        /// <summary>
        /// The opposite gate to OpenDoor: usable only while the power is off.
        /// </summary>
        public override bool active { get { return !GameLogic.powerOn.value; } }
        public Repair(AbilityData data) : base(data) { }

        public override ICell<float> GetProgressCell(IMapObject target) { return ((Generator)target).repairProgress; }

		protected override IEnumerator ProcessInner()
		{
			ActionManager.Do(carrier, ActionManager.PlayerAction.SetActivity, PlayerActivity.Repair);
			var generator = (Generator)target;
			while (Check(true))
			{
				var delta = Time.deltaTime / (duration * carrier.GetModifier("repair.duration", 1));
				carrier.abilityProgressDeltaStream.Send(this, delta);
				generator.RepairByCharacter(carrier, delta);
				ActionManager.Act(this.carrier, this.target, ActionManager.PlayerAction.Repair);
                // This runs after progress is applied in the same frame; the next Check fails once
                // the generator is repaired.
                if (generator.repaired.value && carrier.isOurPlayerObject && UI.Rewards.PlayerRewardFinishing.CheckState(carrier, generator)) StatisticRequest.Send(StatisticRequest.TYPE.REPAIR);
				yield return new WaitForEndOfFrame();
			}
		}

        /// <summary>
        /// Boosts repair progress on the current generator and runs its speed-up check with 0.015.
        /// </summary>
        protected override void SpeedUp(float delta, float visualDelta = 0)
        {
            var target = (Generator)this.target;
            if (target != null)
            {
                target.RepairByCharacter(carrier, delta, visualDelta);
                target.SpeedUpCheck(carrier, 0.015f);
            }
        }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            var generator = (Generator)target;
            // A generator with repairBlocked above zero is rejected before the range check.
            if (generator.repairBlocked > 0) return false;
            return base.CheckTarget(generator, checkDistance) && !generator.repaired.value;
        }
        public override bool CheckDone(IMapObject target)
        {
            var generator = (Generator)target;
            return base.CheckDone(target) && generator.repaired.value;
        }

		protected override List<IMapObject> GetTargets()
        {
			return GameLogic.generators.ConvertAll<IMapObject>(val => val);
        }
	}
}
