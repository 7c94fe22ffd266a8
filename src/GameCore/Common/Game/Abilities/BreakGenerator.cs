/*
 * Lets the carrier hit an unrepaired generator while power is off, lowering its repair progress.
 * When that progress reaches zero, the generator explodes and the carrier is counted and rewarded.
 * The progress shown is one minus repair progress, so it rises as the generator is undone.
 */
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;
using System.Collections.Generic;

namespace GameCore.Common.Game.Abilities
{
    public class BreakGenerator : BaseHit
    {
        public BreakGenerator(AbilityData data) : base(data) {}

        public override bool repeatable => true;

        public override ICell<float> GetProgressCell(IMapObject target)
        {
            return ((Generator)target).repairProgress.Select(val => 1f - val);
        }

        /// <summary>
        /// The ability is offered only while the global power cell is off.
        /// </summary>
        public override bool active
        {
            get { return GameLogic.powerOn.value == false; }
        }

        public override bool allowMovement
        {
            get { return false; }
        }

        protected override void HitResult()
        {
            var generator = (Generator)target;
            generator.Hit(carrier, 1.01f, carrier.GetModifier("generator.hits"));

            // The explosion and reward happen once, because CheckTarget then rejects the generator
            // until its repair progress rises above zero again.
            if (generator.repairProgress.value <= 0)
            {
                generator.Explode();
                RewardsController.maniakGeneratorCount++;
                carrier.expStream.Send(RewardsController.expForManiakGenerator, false);
            }
        }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            var generator = (Generator)target;
            return base.CheckTarget(generator, checkDistance) && generator.repaired.value == false && generator.repairProgress.value > 0;
        }

        public override bool CheckDone(IMapObject target)
        {
            var generator = (Generator)target;
            return base.CheckDone(target) && generator.repairProgress.value <= 0;
        }

        protected override List<IMapObject> GetTargets()
        {
            return GameLogic.generators.ConvertAll<IMapObject>(val => val);
        }
    }
}
