/*
 * Toggle item whose amount drains through Discharge while it is in use.
 */
namespace GameCore.Common.Game.Items
{
    public class DischargeableItem : BaseItem
    {
        public DischargeableItem(ItemData data) : base(data)
        {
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

        public void Discharge(float delta)
        {
            amount.value -= delta;

            // An amount of 1 drained by 0.4 three times reaches -0.2 and cancels the item; the
            // Prepare listener also removes it at that point.
            if (amount.value <= 0f)
            {
                Cancel();
            }
        }
    }
}
