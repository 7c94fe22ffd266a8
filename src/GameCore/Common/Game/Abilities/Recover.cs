/*
 * Lets a Stunned carrier recover. The carrier's only allowed state is Stunned, and the target must
 * be the carrier. A local progress cell fills by deltaTime / duration each frame. Once it passes
 * 1, the carrier is asked to become Wounded, which also counts as done. The ability is not
 * interactable, so it runs only through Analyze's auto or forced path.
 */
namespace GameCore.Common.Game.Abilities
{
	using GameCore.Data;
	using GameCore.Data.Pools;
	using GameCore.Server.Game;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

    public class Recover : BaseAbility
    {
        public Recover(AbilityData data) : base(data) { }

        public override bool interactable { get { return false; } }

        public override ICell<float> GetProgressCell(IMapObject target) { return progress; }

        private Cell<float> progress = new Cell<float>();

        /// <summary>
        /// Replaces the default states, so the carrier must be Stunned.
        /// </summary>
        protected override void SetAllowedStates() { carrierAllowedStates.Add(PlayerState.Stunned); }

		protected override IEnumerator ProcessInner()
		{
            progress.value = 0;
			while (Check(true))
			{
				// Only the local player's object gets progress on recoverProgress.
				if (PlayerObject.ourPlayerObject == target) ((PlayerObject)target).recoverProgress.Send(progress.value);
				// Progress can overshoot 1 by one step, e.g. duration 2 and value 0.995 gives
				// about 1.003.
				if (progress.value <= 1)
                {
                    progress.value += Time.deltaTime / duration;
                    yield return null;
                }
                else
                {
                    // This branch does not yield; the loop relies on Check failing once the
                    // carrier is no longer Stunned.
                    ActionManager.Do(carrier, ActionManager.PlayerAction.SetState, PlayerState.Wounded);
                }
			}
		}

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            var player = (PlayerObject)target;
            return base.CheckTarget(player, checkDistance) && player == this.carrier && player.CheckState(PlayerState.Stunned);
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
