/*
 * Fills one item cell of the shop grid. Set fills the cell from an ItemData: a title with colored
 * rarity text, a description, an icon, a glow color and a price based on the item's level. OnBuy
 * opens the shared confirm dialog unless the inventory is full.
 */
using UnityEngine;
using GameCore.Common.Game.Items;
using GameCore.Data;

namespace GameCore.UI.Shop
{
    public class UIShopNew_ItemsItem : MonoBehaviour
    {
        public UILabel titleLabel;
        public UILabel descriptionLabel;
        public UILabel priceLabel;
        public UI2DSprite art;
        public UI2DSprite glow;

        int price;

        /// <summary>
        /// Price for item levels 1, 2 and 3, in that order; the array is public, so it can be
        /// edited per cell.
        /// </summary>
        public int[] prices = new int[] { 10, 30, 50 };

        ItemData myData;

        public void Set(ItemData data)
        {
            // Null data hides the cell and keeps its previous data.
            gameObject.SetActive(data != null);

            if (data == null)
            {
                return;
            }

            myData = data;
            // The rarity text is wrapped in a color tag built from the hex form of the rarity
            // color.
            titleLabel.text = string.Format("{0} [{1}]{2}", data.title, ColorUtility.ToHtmlStringRGB(ResourceCollection.MainResourcesCollection.GetItem_RarityTextColor(data.id)), ResourceCollection.MainResourcesCollection.GetItem_RarityText(data.id));
            descriptionLabel.text = data.description;
            art.sprite2D = ResourceCollection.MainResourcesCollection.GetItem_Icon(data.id, true);
            glow.color = ResourceCollection.MainResourcesCollection.GetItem_Color(data.id); 
            // The level must be 1 to 3 with the default array, or the lookup throws
            // IndexOutOfRangeException.
            price = prices[data.level-1];
            priceLabel.text = price.ToString();
        }

        /// <summary>
        /// A full inventory shows the tooltip above the price and never opens the dialog.
        /// </summary>
        public void OnBuy()
        {
            if (StoragePlayerDataOperations.IsInventoryFull())
            {
                TooltipManager.instance.SetSpeachText(priceLabel.gameObject, "ИНВЕНТАРЬ ЗАПОЛНЕН", 3, TooltipManager.BubbleDir.Up_HorizontalAuto);
                return;
            }
            UIShopNew_Items.inst.ShowDialog(myData, price);
        }
    }
}
