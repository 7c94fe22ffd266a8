using GameCore.Common.Game.Items;
using ResourceCollection;
using UnityEngine;

namespace GameCore.UI.Map.Abilities
{
    public partial class UIItemButton
    {
        /// <summary>
        /// Shows the item now in the slot: its icon and rarity colour, the count left, the
        /// resource bar of a dischargeable item (first aid, toolbox), the cooldown on the button,
        /// and the selection while the item is in use. An empty slot hides the button.
        /// </summary>
        private void Fill()
        {
            Clear();

            item = slot.value;
            ReactiveUI.SetActiveSafe(button, item != null);
            if (item == null)
            {
                return;
            }

            icon.sprite2D = MainResourcesCollection.GetItem_Icon(item.item.id);
            back.color = MainResourcesCollection.GetItem_Color(item.item.id);

            bool dischargeable = item is DischargeableItem;
            ReactiveUI.SetActiveSafe(progressBar, dischargeable);
            ReactiveUI.SetActiveSafe(amount, !dischargeable);

            item.amount.Bind(val => amount.text = Mathf.CeilToInt(val).ToString()).AddTo(tails);
            item.resource.Bind(OnResourceProgress).AddTo(tails);
            item.GetCooldown.Bind(OnCooldownProgress).AddTo(tails);
            item.active.Bind(val => ReactiveUI.SetActiveSafe(selection, val)).AddTo(tails);
        }
    }
}
