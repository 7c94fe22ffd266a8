/*
 * An energy drink consumes one charge and gives its carrier a timed speed-up, followed by a slower
 * hangover speed change. It looks up the carrier's UseEnergyDrink ability when added and exposes
 * that ability's cooldown.
 */
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;

namespace GameCore.Common.Game.Items {
    public class EnergyDrink : ConsumableItemAutocast {

        public float speedup;
        public float speedupDuration;
        public float hangover;
        public float hangoverDuration;
        
        UseEnergyDrink ability;
        
        public EnergyDrink(ItemData data) : base(data) {}

        /// <summary>
        /// Null until AddItem has found the carrier's UseEnergyDrink ability, and again if the
        /// lookup found none.
        /// </summary>
        public override ICell<float> GetCooldown {
            get { return ability == null ? null : ability.cooldownCell; }
        }

        public void InitEffect() {
            amount.value -= 1;
            
            // The speed-up and the matching EnergyDrinkEffect both last speedupDuration, while the
            // hangover gets speedupDuration as an extra argument, tying its timing to the
            // speed-up.
            EffectProcessor.ApplyEffect(carrier, new SpeedModifyEffect(speedup, "normal", "wounded"), speedupDuration);
            EffectProcessor.ApplyEffect(carrier, new SpeedModifyEffect(hangover, "normal", "wounded"), hangoverDuration, speedupDuration);
            EffectProcessor.ApplyEffect(carrier, new EnergyDrinkEffect(speedup, "normal", "wounded"), speedupDuration);
        }

        protected override void AddItem() {
            ability = carrier.GetAbility<UseEnergyDrink>();
        }

        protected override void RemoveItem() {
            // Cancel runs before the base removal so any use in progress ends first.
            Cancel();
            base.RemoveItem();
        }
    }
}
