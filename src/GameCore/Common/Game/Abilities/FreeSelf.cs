/*
 * Lets a hanged carrier free themself using Free's per-frame progress loop. It is active only when
 * the carrier has the SelfTreatment skill and no timerHealByOther is running. The carrier must be
 * Hanged, the target must be the carrier, and the run is done once the carrier is Wounded.
 */
namespace GameCore.Common.Game.Abilities
{
    using GameCore.Common.Game.Skills;
    using GameCore.Data;
    using System.Collections.Generic;

    public class FreeSelf : Free
    {
        public override bool active { get {
                var selfTreatment = carrier.GetSkill<SelfTreatment>();
                if (carrier.timerHealByOther > 0) return false;
                return selfTreatment != null;
            }
        }

        public FreeSelf(AbilityData data) : base(data) { }

        /// <summary>
        /// Replaces the default states, so CheckCarrier passes only while the carrier is Hanged.
        /// </summary>
        protected override void SetAllowedStates() { carrierAllowedStates.Add(PlayerState.Hanged); }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            var player = (PlayerObject)target;
            if (player.timerHealByOther > 0) return false;
            // No base call, so visibility and distance are not checked for the carrier targeting
            // themself.
            return player == this.carrier && player.CheckState(PlayerState.Hanged);
        }

        public override bool CheckDone(IMapObject target)
        {
            var player = (PlayerObject)target;
            return base.CheckDone(target) && player.CheckState(PlayerState.Wounded);
        }

        protected override List<IMapObject> GetTargets()
        {
            var targets = new List<IMapObject>();
            targets.Add(carrier);
            return targets;
        }
    }
}
