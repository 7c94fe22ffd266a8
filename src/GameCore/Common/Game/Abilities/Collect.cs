/*
 * Picks up drop objects on the map. Every drop in GameLogic.drops is a target, and a drop
 * qualifies only while it is not collected and its appear value is zero or less. Because the
 * ability is not interactable, it runs only through Analyze's auto or forced path, and movement
 * does not stop it.
 */
namespace GameCore.Common.Game.Abilities
{
	using GameCore.Data;
	using GameCore.Data.Pools;
	using GameCore.Server.Game;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

    public class Collect : BaseAbility
    {
        public Collect(AbilityData data) : base(data) { }
        /// <summary>
        /// With this false, Analyze's manual branch always returns false.
        /// </summary>
        public override bool interactable { get { return false; } }
        public override bool allowMovement { get { return true; } }

		protected override IEnumerator ProcessInner()
		{
			var drop = (DropObject)target;
			if (CheckCarrier())
			{
                // A drop with no item can be taken even when the carrier has no empty slot.
                if(carrier.HasEmptySlot() || drop.item == null)
    			{
                    // collected is set before the action, so CheckTarget rejects this drop from
                    // then on.
                    drop.collected = true;
					ActionManager.Do(carrier, ActionManager.PlayerAction.CollectDrop, drop);
				}
			}
			yield break;
		}

        public override bool CheckCarrier(bool forUse = false)
        {
            return base.CheckCarrier(forUse);
        }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            var drop = (DropObject)target;
            return base.CheckTarget(drop, checkDistance) && !drop.collected && drop.appear <= 0;
        }
        public override bool CheckDone(IMapObject target)
        {
            var drop = (DropObject)target;
            return base.CheckDone(target) && drop.collected;
        }

        protected override List<IMapObject> GetTargets()
        {
			return GameLogic.drops.ConvertAll<IMapObject>(val => val);
        }
    }
}
