/*
 * Item that spends one unit per use and reports its raw count instead of a fraction.
 */
namespace GameCore.Common.Game.Items
{
    public class ConsumableItem : BaseItem
    {
        public ConsumableItem(ItemData data) : base(data)
        {
        }

        public override ICell<float> resource
        {
            get
            {
                return amount;
            }
        }

        protected override void ApplyInner()
        {
            // A drop to 0 here reaches CheckResource through the listener set up in Prepare, which
            // removes the item.
            amount.value -= 1f;
            base.ApplyInner();
        }
    }
}
