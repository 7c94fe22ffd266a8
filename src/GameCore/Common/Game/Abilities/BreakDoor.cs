/*
 * Lets the carrier hit a closed door repeatedly until its hp reaches zero, then counts the broken
 * door and grants experience. The progress shown is one minus the door's hp, targets come from the
 * game's door list, visibility is not checked, and movement is blocked.
 */
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;
using System.Collections.Generic;

namespace GameCore.Common.Game.Abilities
{
    public class BreakDoor : BaseHit
    {
        public BreakDoor(AbilityData data) : base(data) {}

        public override bool repeatable => true;

        public override ICell<float> GetProgressCell(IMapObject target)
        {
            // A door at hp 0.25 reports progress 0.75.
            return ((Door)target).hp.Select(val => 1f - val);
        }

        public override bool checkVisibility
        {
            get { return false; }
        }

        public override bool allowMovement
        {
            get { return false; }
        }

        protected override void HitResult()
        {
            var door = (Door)target;
            door.Hit(carrier, 1.01f, carrier.GetModifier("door.hits"));

            // The reward is given on the hit that takes hp to zero or below. CheckTarget rejects
            // doors already at zero, so a broken door cannot be hit again.
            if (door.hp.value <= 0)
            {
                RewardsController.maniakDoorCount++;
                carrier.expStream.Send(RewardsController.expForManiakDoor, false);
            }
        }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            var door = (Door)target;
            return base.CheckTarget(door, checkDistance) && door.hp.value > 0 && door.opened == false;
        }

        public override bool CheckDone(IMapObject target)
        {
            var door = (Door)target;
            return base.CheckDone(target) && door.hp.value <= 0;
        }

        protected override List<IMapObject> GetTargets()
        {
            return GameLogic.doors.ConvertAll<IMapObject>(val => val);
        }
    }
}
