/*
 * Defines the concrete skills that SkillFactory instantiates by effectname. Each keeps its tuning
 * values in public float fields and applies them in Process, which BaseSkill.Activate calls once
 * the carrier is set. Many pass their values to EffectProcessor as duration, chance, experience,
 * discharge, speed or hit effects tagged with a string key. Others configure an ability fetched
 * from the carrier, or subscribe to game streams: Assistance to level steps and the
 * wounded-survivor count, SelfHealing to its ability and the game timer, Bonecrusher to the
 * carrier's hits, and Destruct to ability uses.
 */
using Pathfinding;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;
using System;
using System.Linq;
using GameCore.Data;
using GameCore.Common.Game.Abilities;
using UnityEngine;
using GameCore.Tools;

namespace GameCore.Common.Game.Skills
{
    #region COMMON SKILLS

    public class Coolness : BaseSkill
    {
        public float stepDuration;

        public Coolness(SkillData data) : base(data)
        {
        }

        protected override void Process()
        {
            Effects.EffectProcessor.ApplyEffect(this.carrier, new Effects.DurationEffect(stepDuration, new[] { "stepNormal" }));
        }
    }

    public class WeaponMaster : BaseSkill
    {
        public float grenadeStun;

        public WeaponMaster(SkillData data) : base(data)
        {
        }

        protected override void Process()
        {
            Effects.EffectProcessor.ApplyEffect(this.carrier, new Effects.DurationEffect(grenadeStun, new[] { "stun" }));
        }
    }

    public class Fortitude : BaseSkill
    {
        public float painSound;
        public float fearSound;

        public Fortitude(SkillData data) : base(data)
        {
        }

        protected override void Process()
        {
            // Two independent chance effects, one per scream kind, each with its own probability
            // field.
            Effects.EffectProcessor.ApplyEffect(this.carrier, new Effects.ChanceEffect(painSound, Scream.PAIN));
            Effects.EffectProcessor.ApplyEffect(this.carrier, new Effects.ChanceEffect(fearSound, Scream.FEAR));
        }
    }

    #endregion
    #region PROGRESS SKILLS

    public class Courage : BaseSkill
    {
        public float repairDuration;
        public float expBonus;

        public Courage(SkillData data) : base(data)
        {
        }

        protected override void Process()
        {
            // The repair key gets both a duration change and an experience bonus.
            Effects.EffectProcessor.ApplyEffect(this.carrier, new Effects.DurationEffect(repairDuration, new[] { "repair" }));
            Effects.EffectProcessor.ApplyEffect(this.carrier, new Effects.ExpEffect(expBonus, new[] { "repair" }));
        }
    }


    public class Motivation : BaseSkill
    {
        public float toolBoxDuration;
        public float toolBoxUsage;

        public Motivation(SkillData data) : base(data)
        {
        }

        protected override void Process()
        {
            Effects.EffectProcessor.ApplyEffect(this.carrier, new Effects.DurationEffect(toolBoxDuration, new[] { "toolBox" }));
            Effects.EffectProcessor.ApplyEffect(this.carrier, new Effects.DischargeEffect(toolBoxUsage, new[] { "toolBox" }));
        }
    }
   

    public class SelfTreatment : BaseSkill
    {
        public float freeSelfDuration;
        public float cooldown;

        private FreeSelf ability;

        public SelfTreatment(SkillData data) : base(data)
        {
        }

        protected override void Process()
        {
            // Overwrites the carrier's FreeSelf settings and tags the ability with this skill's
            // level and id; the floats are copied at activation, so later changes to these fields
            // do not reach the ability.
            this.ability = carrier.GetAbility<FreeSelf>(false);
            this.ability.cooldown = this.cooldown;
            this.ability.duration = this.freeSelfDuration;
            this.ability.skillLevel = level;
            this.ability.skillId = id;
        }
    }

    public class Vitality : BaseSkill
    {
        public float deathDuration;
        public float woundedSpeed;

        public Vitality(SkillData data) : base(data)
        {
        }

        protected override void Process()
        {
            Effects.EffectProcessor.ApplyEffect(this.carrier, new Effects.DurationEffect(deathDuration, new[] { "death" }));
            Effects.EffectProcessor.ApplyEffect(this.carrier, new Effects.SpeedModifyEffect(woundedSpeed, new[] { "wounded" }));
        }
    }
    #endregion
    #region MEDIC SKILLS

    public class FirstAid : BaseSkill
    {
        public float healDuration;
        public float expBonus;

        public FirstAid(SkillData data) : base(data)
        {
        }

        protected override void Process()
        {
            Effects.EffectProcessor.ApplyEffect(this.carrier, new Effects.DurationEffect(healDuration, new[] { "heal" }));
            Effects.EffectProcessor.ApplyEffect(this.carrier, new Effects.ExpEffect(expBonus, new[] { "heal" }));
        }
    }

    public class MasterOfHealing : BaseSkill
    {
        public float firstAidDuration;
        public float firstAidUsage;

        public MasterOfHealing(SkillData data) : base(data)
        {
        }

        protected override void Process()
        {
            Effects.EffectProcessor.ApplyEffect(this.carrier, new Effects.DurationEffect(firstAidDuration, new[] { "firstAid" }));
            Effects.EffectProcessor.ApplyEffect(this.carrier, new Effects.DischargeEffect(firstAidUsage, new[] { "firstAid" }));
        }
    }
    public class Painkiller : BaseSkill
    {
        public float painChance;

        public Painkiller(SkillData data) : base(data)
        {
        }

        protected override void Process()
        {
            Effects.EffectProcessor.ApplyEffect(this.carrier, new Effects.ChanceEffect(painChance, "pain"));
        }
    }

    public class Bandaging : BaseSkill
    {
        public float stepDuration;

        public Bandaging(SkillData data) : base(data)
        {
        }

        protected override void Process()
        {
            Effects.EffectProcessor.ApplyEffect(this.carrier, new Effects.DurationEffect(stepDuration, new[] { "stepWounded" }));
        }
    }
    public class Assistance : BaseSkill
    {
        public float woundedSpeed;
        /// <summary>
        /// Bonus value shared between the wounded-count binding and the speed effect.
        /// </summary>
        FloatCell _speedBonus;

        public Assistance(SkillData data) : base(data)
        {
        }

        protected override void Process()
        {
            _speedBonus = new FloatCell();
            // Every level step is checked; only steps whose state is Wounded reach the carrier,
            // with their time set to 2.5.
            Level.instance.steps.Listen(step =>
            {
                if (step.state != PlayerState.Wounded) return;
                step.time = 2.5f;
                carrier.SeeStep(step);
            });
            // Keeps the bonus in step with the wounded count: 0 wounded gives 0, and any positive
            // count gives woundedSpeed.
            GameLogic.woundedSurvivors.Bind(val =>
            {
                _speedBonus.value = val <= 0 ? 0f : woundedSpeed;
            });
            // Passes the cell itself, not its current value, to the speed effect.
            Effects.EffectProcessor.ApplyEffect(this.carrier, new Effects.SpeedModifyEffect(_speedBonus, new[] { "normal" }));
        }
    }

    public class HippocratesOath : BaseSkill
    {
        public float freeDuration;
        public float expBonus;

        public HippocratesOath(SkillData data) : base(data)
        {
        }

        protected override void Process()
        {
            Effects.EffectProcessor.ApplyEffect(this.carrier, new Effects.DurationEffect(freeDuration, new[] { "free" }));
            Effects.EffectProcessor.ApplyEffect(this.carrier, new Effects.ExpEffect(expBonus, new[] { "free" }));
        }
    }

    public class SelfHealing : BaseSkill
    {
        public float healSelfDuration;
        public float cooldown;

        private HealSelf ability;

        /// <summary>
        /// Remaining cooldown in game-timer units; negative values still count as ready.
        /// </summary>
        private float _cooldown;

        public SelfHealing(SkillData data) : base(data)
        {
        }

        /// <summary>
        /// Ready once the countdown reaches zero or below; it starts at 0, so the skill is ready
        /// before its first use.
        /// </summary>
        public bool ready { get { return _cooldown <= 0; } }

        protected override void Process()
        {
            this.ability = carrier.GetAbility<HealSelf>(false);
            this.ability.duration = healSelfDuration;
            this.ability.skillLevel = level;
            this.ability.skillId = id;
            // Each completed heal restarts the countdown at cooldown, and each timer diff
            // subtracts the elapsed time; e.g. cooldown 30 with diffs of 1 makes ready true again
            // after 30 ticks.
            ability.doneStream.Listen(val =>
            {
                _cooldown = cooldown;
            });
            GameLogic.gameTimer.time.diff.Listen(val =>
            {
                _cooldown -= val;
            });
        }
    }

    #endregion
    #region MECHANIC SKILLS

    public class Destruct : BaseSkill
    {
        public float hits;
        public float uses;

        private DestroyGenerator ability;
        private IDisposable disposable;


        public Destruct(SkillData data) : base(data)
        {
        }

        protected override void Process()
        {
            this.ability = carrier.GetAbility<DestroyGenerator>(false);
            this.ability.totalHits = hits;
            this.ability.skillLevel = level;
            this.ability.skillId = id;
            // Keeps the subscription handle so OnAbilityUsed can unsubscribe after the last use.
            this.disposable = ability.doneStream.Listen(OnAbilityUsed);
        }

        private void OnAbilityUsed()
        {
            // Counts down the allowed uses: with uses 3, the first two calls return and the third
            // unsubscribes; a starting value of 0 or less unsubscribes on the first use.
            if (--this.uses > 0)
            {
                return;
            }
            // Once the reference and the subscription are dropped, later completions are no longer
            // counted here.
            this.ability = null;
            if (disposable == null) return;
            disposable.Dispose();
            disposable = null;
        }
    }

    public class Rage : BaseSkill
    {
        public float hitsDelta;

        public Rage(SkillData data) : base(data)
        {
        }

        protected override void Process()
        {
            Effects.EffectProcessor.ApplyEffect(this.carrier, new Effects.HitsEffect(hitsDelta, "generator"));
        }
    }

    public class Persistence : BaseSkill
    {
        public float stepsDuration;

        public Persistence(SkillData data) : base(data)
        {
        }

        protected override void Process()
        {
            Effects.EffectProcessor.ApplyEffect(this.carrier, new Effects.DurationEffect(stepsDuration, new[] { "steps" }));
        }
    }
    #endregion
    #region SURVIVOR SKILLS

    public class FavoriteCleaver : BaseSkill
    {
        public float chance;
        public float duration;
        public float speed;

        private ThrowKnife ability;

        public FavoriteCleaver(SkillData data) : base(data)
        {
        }

        protected override void Process()
        {
            this.ability = carrier.GetAbility<ThrowKnife>(false);
            this.ability.chance = chance;
            this.ability.duration = duration;
            this.ability.speed = speed;
            this.ability.skillLevel = level;
            this.ability.skillId = id;
        }
    }

    public class Bonecrusher : BaseSkill
    {
        public float adrenalineSpeed;

        public Bonecrusher(SkillData data) : base(data)
        {
        }

        protected override void Process()
        {
            // val is the player who was struck; the handler acts on that player's slots and
            // effects, not on the carrier's.
            this.carrier.hitStream.Listen(val =>
            {
                // Picks one occupied slot at random; if an item comes back, it is dropped through
                // ActionManager as that player's input.
                var carriedItem = val.slots.Where(slot=>slot.value != null).Select(slot=>slot.value).Random();
                if (carriedItem != null)
                {
                    ActionManager.Input(val, ActionManager.PlayerAction.DropItem, carriedItem);
                }
                // Broken legs do not stack: a player who already has the effect keeps the existing
                // one.
                if (Effects.EffectProcessor.HasEffect<Effects.BrokenLegsEffect>(val))
                {
                    return;
                }
                Effects.EffectProcessor.ApplyEffect(val, new Effects.BrokenLegsEffect(adrenalineSpeed));
            });
        }


    }

    public class Slam : BaseSkill
    {
        public float doorHitSpeed;

        public Slam(SkillData data) : base(data)
        {
        }

        protected override void Process()
        {
            // Sets the speed rather than adding to it: doorHitSpeed 0.25 gives 1.25 whatever the
            // previous value was.
            this.carrier.GetAbility<BreakDoor>(false).speed = 1f + doorHitSpeed;
        }
    }


    #endregion
 
}
