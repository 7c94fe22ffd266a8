/*
 * A toolbox, while in use, applies a timed repair effect to its carrier and drains its charge as
 * Repair abilities progress. Cancelling or dropping the item removes the effect.
 */
using System.Linq;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Data;
using UniRx;

namespace GameCore.Common.Game.Items {
    public class ToolBox : DischargeableItem {
        public float repairDuration;
        DurationEffect effect;
        
        public ToolBox(ItemData data) : base(data) {}
        
        protected override void ApplyInner() {
            // For example, a repairDuration of 8 with a modifier of 0.5 gives an effect lasting 4.
            var duration = repairDuration * carrier.GetModifier("toolBox.duration");
            effect = new DurationEffect(duration, "repair");
            
            EffectProcessor.ApplyEffect(carrier, effect);
            // Only Repair progress counts. Each delta is scaled by the discharge modifier before
            // it drains charge, and the subscription is bound to this use through useConnections.
            carrier.abilityProgressDeltaStream
                .Where(val => val.Item1 is Repair)
                .Select(val => val.Item2 * carrier.GetModifier("toolBox.discharge"))
                .Listen(Discharge)
                .AddTo(useConnections);
            
            base.ApplyInner();
        }

        public override void Cancel() {
            base.Cancel();
            
            // The field is nulled after removal so a second Cancel does nothing.
            if(effect != null) {
                EffectProcessor.RemoveEffect(carrier, effect);
                effect = null;
            }
        }

        protected override void RemoveItem() {
            Cancel();
            base.RemoveItem();
        }

        protected override bool CheckUsable() {
            // The toolbox is usable only while the carrier has a busy Repair ability.
            return base.CheckUsable() && carrier.abilities.Any(abil => abil.busy && abil is Repair);
        }
    }
}
