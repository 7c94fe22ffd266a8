/*
 * Throwing a grenade consumes one charge and stuns the first maniac in the game. The stun lasts
 * longer or shorter according to both the thrower's and the target's stun modifiers.
 */
using System.Linq;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Server.Game;

namespace GameCore.Common.Game.Items {
    public class Grenade : ConsumableItemAutocast {
        public float stunDuration;
        
        ThrowGrenade ability;
        
        public Grenade(ItemData data) : base(data) {}

        public override ICell<float> GetCooldown {
            get { return ability == null ? null : ability.cooldownCell; }
        }

        public void InitEffect() {
            amount.value -= 1;
            // First() throws if the maniac collection is empty.
            var maniac = GameLogic.maniacs.First();
            
            // Both modifiers default to 0 and add to a base of 1, e.g. stunDuration 3 with carrier
            // 0.5 and maniac -0.2 stuns for 3 × 1.3 = 3.9.
            var stun = 1 + carrier.GetModifier("stun.duration", 0f) + maniac.GetModifier("stun.duration", 0f);
            EffectProcessor.ApplyEffect(maniac, new StunEffect(), stunDuration * stun);
        }

        protected override void AddItem() {
            ability = carrier.GetAbility<ThrowGrenade>();
        }

        protected override void RemoveItem() {
            Cancel();
            base.RemoveItem();
        }
    }
}
