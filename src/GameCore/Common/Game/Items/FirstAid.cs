/*
 * A first-aid kit is triggered by the carrier's HealSelf ability. While in use, it applies a timed
 * heal/revive effect and drains its charge in proportion to the progress of Heal abilities.
 * Cancelling removes the effect and lets HealSelf check whether it must stop.
 */
using System.Linq;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Server.Game;
using UniRx;

namespace GameCore.Common.Game.Items {
    public class FirstAid : DischargeableItem {
        public float healDuration;
        DurationEffect effect;
        HealSelf ability;
        public FirstAid(ItemData data) : base(data) {}
        
        protected override void ApplyInner() {
            // Scaled by the carrier's modifier, e.g. healDuration 10 with modifier 1.5 gives an
            // effect lasting 15.
            var duration = healDuration * carrier.GetModifier("firstAid.duration");
            effect = new DurationEffect(duration, "heal", "revive");
            
            EffectProcessor.ApplyEffect(carrier, effect);
            // Each Heal progress step, scaled by the discharge modifier, drains charge. The
            // subscription lives in useConnections rather than connections, tying it to this use.
            carrier.abilityProgressDeltaStream
                .Where(val => val.Item1 is Heal)
                .Select(val => val.Item2 * carrier.GetModifier("firstAid.discharge"))
                .Listen(Discharge)
                .AddTo(useConnections);
            
            base.ApplyInner();
        }

        public override void Cancel() {
            base.Cancel();
            
            // Clearing the field after removal makes repeated Cancel calls remove the effect only
            // once.
            if(effect != null) {
                EffectProcessor.RemoveEffect(carrier, effect);
                effect = null;
            }
            
            if(ability != null) ability.CheckStopOnDropItem();
        }

        protected override void AddItem() {
            ability = carrier.GetAbility<HealSelf>();
            // Every HealSelf trigger attempts Apply for as long as the item is held.
            ability.triggerStream.Listen(val => Apply()).AddTo(connections);
        }

        protected override void RemoveItem() {
            ability = null;
            base.RemoveItem();
        }

        protected override bool CheckUsable() {
            // The kit is usable only while some ability is busy and is either a Heal or a Free.
            return base.CheckUsable() && carrier.abilities.Any(
                abil => abil.busy && (abil is Heal || abil is Free));
        }
    }
}
