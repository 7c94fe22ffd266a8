/*
 * Lets a wounded carrier heal themself using Heal's per-frame loop. It is active when the carrier
 * holds a FirstAid item, has a ready SelfHealing skill, or is already in process, so a running
 * heal stays active. No other player's heal may be running on the carrier. CheckStopOnDropItem
 * cancels the run when neither an active first aid nor a ready skill remains.
 */
namespace GameCore.Common.Game.Abilities
{
    using GameCore.Common.Game.Items;
    using GameCore.Common.Game.Skills;
    using GameCore.Data;
    using System.Collections.Generic;

    public class HealSelf : Heal
    {
        public override bool active { get {
                var selfHealing = carrier.GetSkill<SelfHealing>();
                if (carrier.timerHealByOther > 0) return false;
                // && binds tighter than ||, so this reads item OR (skill present AND ready) OR
                // inProcess.
                return carrier.GetItem<GameCore.Common.Game.Items.FirstAid>() != null || selfHealing != null && selfHealing.ready || inProcess;
            }
        }

        public HealSelf(AbilityData data) : base(data) { }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            var player = (PlayerObject)target;
            if (player.timerHealByOther > 0) return false;
            // During a run, the target is rejected only when no first aid is active, a FirstAid
            // item is held, and the skill is missing or not ready.
            if (inProcess)
            {
                var selfHealing = carrier.GetSkill<SelfHealing>();
                if (!carrier.CheckActiveFirstAid())
                {
                    if (carrier.GetItem<GameCore.Common.Game.Items.FirstAid>() != null)
                    {
                        if (selfHealing == null || !selfHealing.ready) return false;
                    }
                }
            }
            // No base call, so distance and visibility are skipped; the carrier must be Wounded.
            return player == this.carrier && player.CheckState(PlayerState.Wounded);
        }

        public void CheckStopOnDropItem()
        {
            var selfHealing = carrier.GetSkill<SelfHealing>();
            if (!carrier.CheckActiveFirstAid())
            {
                if (selfHealing == null || !selfHealing.ready)
                    Cancel();
            }
        }

        public override bool CheckDone(IMapObject target)
        {
            var player = (PlayerObject)target;
            return base.CheckDone(target) && player.CheckState(PlayerState.Normal);
        }

        protected override List<IMapObject> GetTargets()
        {
            var targets = new List<IMapObject>();
            targets.Add(carrier);
            return targets;
        }
    }
}
