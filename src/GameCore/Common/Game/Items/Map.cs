/*
 * A map item drives the carrier's ShowMap ability. On being added, it copies its distance,
 * duration and cooldown into that ability. Using the item runs the ability's analysis, and
 * cancelling cancels the ability too.
 */
using GameCore.Common.Game.Abilities;

namespace GameCore.Common.Game.Items {
    public class Map : BaseItem {
        public float mapDistance;
        public float duration;
        ShowMap ability;
        
        public Map(ItemData data) : base(data) {}

        public override ICell<float> GetCooldown {
            get { return ability == null ? null : ability.cooldownCell; }
        }

        protected override void ApplyInner() {
            // The item is switched back to inactive after the base apply, so it does not stay
            // active while the map shows.
            ability.Analyze(true, true);
            base.ApplyInner();
            active.value = false;
        }
        
        public override bool AnalizeAbility() {
            return ability.Analyze(true);
        }

        public override void Cancel() {
            base.Cancel();
            // Dereferences ability, so Cancel needs AddItem to have run first.
            ability.Cancel();
        }

        protected override void AddItem() {
            ability = carrier.GetAbility<ShowMap>();
            ability.mapDistance = mapDistance;
            ability.duration = duration;
            ability.cooldown = cooldown;
        }

        protected override void RemoveItem() {
            // Cancel must precede nulling ability, since Cancel calls into it.
            Cancel();
            ability = null;
            base.RemoveItem();
        }
    }
}
