/*
 * Item toggled by Trigger: triggering an active one cancels it, and otherwise applies it. Its
 * resource is the raw amount, and applying it spends nothing.
 */
namespace GameCore.Common.Game.Items
{
    public class ConsumableItemAutocast : BaseItem
    {
        public ConsumableItemAutocast(ItemData data) : base(data)
        {
        }

        public override ICell<float> resource
        {
            get
            {
                return amount;
            }
        }

        public override void Trigger()
        {
            if (active.value)
            {
                Cancel();
                return;
            }
            Apply();
        }
    }
}
