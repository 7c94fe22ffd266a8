/*
 * Lets a carrier that has the Destruct skill with uses left destroy a repaired generator while
 * power is off. Each hit advances the generator's destroy progress. When that progress reaches
 * one, the generator explodes, its repair state is reset, and the carrier is counted and rewarded.
 * Unlike BreakGenerator, the progress is shown directly rather than inverted.
 */
using GameCore.Common.Game.Skills;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.Common.Game.Abilities
{
    public class DestroyGenerator : BaseHit
    {
        /// <summary>
        /// Passed unchanged to HitDestroy on every hit, together with a fixed strength of 1.
        /// </summary>
        public float totalHits;

        public DestroyGenerator(AbilityData data) : base(data) {}

        public override bool repeatable => true;

        public override bool active
        {
            get
            {
                var destruct = carrier.GetSkill<Destruct>();
                return GameLogic.powerOn.value == false && destruct != null && destruct.uses > 0;
            }
        }

        public override ICell<float> GetProgressCell(IMapObject target)
        {
            return ((Generator)target).destroyProgress;
        }

        public override bool allowMovement
        {
            get { return false; }
        }

        protected override void HitResult()
        {
            var generator = (Generator)target;
            generator.HitDestroy(carrier, 1f, totalHits);

            if (generator.destroyProgress.value >= 1)
            {
                generator.Explode();
                generator.ResetRepairingState();
                RewardsController.maniakGeneratorCount++;
                carrier.expStream.Send(RewardsController.expForManiakGenerator, false);
            }
        }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            var generator = (Generator)target;
            // Only repaired generators qualify, and CheckDone treats the work as done once the
            // repaired flag is false.
            return base.CheckTarget(generator, checkDistance) && generator.repaired.value;
        }

        public override bool CheckDone(IMapObject target)
        {
            var generator = (Generator)target;
            return base.CheckDone(target) && generator.repaired.value == false;
        }

        protected override List<IMapObject> GetTargets()
        {
            return GameLogic.generators.ConvertAll<IMapObject>(val => val);
        }
    }
}
