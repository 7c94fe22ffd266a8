/*
 * Unlocks chests. Every chest in GameLogic.chests is a candidate while it is not opened. Each
 * frame while Check holds, unlockProgress grows by a delta scaled by duration and the
 * "unlock.duration" modifier. The loop ends once CheckTarget fails, for example when the chest
 * becomes opened, which also marks the run done.
 */
namespace GameCore.Common.Game.Abilities
{
	using GameCore.Data;
	using GameCore.Data.MapObjects;
	using GameCore.Data.Pools;
	using GameCore.Server.Game;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

    public class Unlock : BaseAbility
    {
        public Unlock(AbilityData data) : base(data) { }

        public override ICell<float> GetProgressCell(IMapObject target) { return ((Chest)target).unlockProgress; }

		protected override IEnumerator ProcessInner()
		{
			// Uses the Open activity and the Unlock action.
			ActionManager.Do(carrier, ActionManager.PlayerAction.SetActivity, PlayerActivity.Open);
            var chest = (Chest)target;
			while (Check(true))
			{
                var delta = Time.deltaTime / (duration * carrier.GetModifier("unlock.duration", 1));
				carrier.abilityProgressDeltaStream.Send(this, delta);
				// Progress is added directly with no clamp here.
				chest.unlockProgress.value += delta;
				ActionManager.Act(this.carrier, this.target, ActionManager.PlayerAction.Unlock);
				yield return new WaitForEndOfFrame();
			}
		}		

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            var chest = (Chest)target;
            return base.CheckTarget(chest, checkDistance) && !chest.opened;
        }
        public override bool CheckDone(IMapObject target)
        {
            var chest = (Chest)target;
            return base.CheckDone(target) && chest.opened;
        }

        protected override List<IMapObject> GetTargets()
        {
			return GameLogic.chests.ConvertAll<IMapObject>(val => val);
        }
    }
}
