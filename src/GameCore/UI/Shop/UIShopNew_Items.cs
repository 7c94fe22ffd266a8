/*
 * Runs the items tab: a 3-by-5 grid of buyable items built once from a template, plus a confirm
 * dialog. Grid cells call ShowDialog with their item and price. DialogAccept checks inventory
 * space and then payment before adding the item; DialogDecline only closes the dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.Common.AudioSystem;
using GameCore.Common;

namespace GameCore.UI.Shop
{
    public class UIShopNew_Items : MonoBehaviour
    {
        public GameObject prefab;
        public GameObject listContainer;
        public GameObject panelDialog;
        /// <summary>
        /// Item and price held by the open dialog, read by DialogAccept.
        /// </summary>
        ItemData currentItem;
        public UILabel dialogTitle;
        public UILabel dialogPriceLabel;
        public UI2DSprite dialogItemArt;
        int itemPrice;

        /// <summary>
        /// Cells built so far; an empty list means Set still has to build the grid.
        /// </summary>
        List<UIShopNew_ItemsItem> itemsList = new List<UIShopNew_ItemsItem>();

        static UIShopNew_Items instValue;
        public static UIShopNew_Items inst
        {
            get
            {
                if (instValue == null)
                {
                    instValue = UIShopNew.instance.GetComponent<UIShopNew_Items>();
                }
                return instValue;
            }
        }

        public void Set()
        {
            // Builds only once; later calls leave the grid as it is.
            if (itemsList.Count == 0)
            {
                for (int i = 0; i < 15; i++)
                {
                    GameObject obj = NGUITools.AddChild(listContainer, prefab);
                    // Fills row by row in three columns 525 apart, with rows 265 apart going down.
                    // Example: i = 7 is column 1, row 2, at offset (525,-530), and gets item type
                    // 3, level 2.
                    obj.transform.localPosition = prefab.transform.localPosition + new Vector3((525 * (i % 3)), (-265 * (i / 3)), 0);
                    UIShopNew_ItemsItem item = obj.GetComponent<UIShopNew_ItemsItem>();
                    ItemData itemData = CharactersStorage.GetItemByTypeLevel((i / 3) + 1, (i % 3) + 1);
                    item.Set(itemData);

                    itemsList.Add(item);
                }
                // The template is hidden after cloning, so only the built cells show.
                prefab.SetActiveSafe(false);
            }
        }

        public void ShowDialog(ItemData data, int price)
        {
            dialogTitle.text = data.title;
            currentItem = data;
            itemPrice = price;
            dialogItemArt.sprite2D = ResourceCollection.MainResourcesCollection.GetItem_Icon(data.id, true);
            dialogPriceLabel.text = price.ToString();
            panelDialog.SetActiveSafe(true);
        }

        /// <summary>
        /// Inventory space is checked before payment, so nothing is charged while the inventory is
        /// full. If payment fails, the dialog stays open.
        /// </summary>
        public void DialogAccept()
        {
            AudioManager.Play(AudioList.MenuClick);
            if (StoragePlayerDataOperations.IsInventoryFull())
            {
                TooltipManager.instance.SetSpeachText(TooltipManager.instance.gameObject, "ИНВЕНТАРЬ ЗАПОЛНЕН", 3, TooltipManager.BubbleDir.Up_HorizontalAuto);
                return;
            }
            if (StoragePlayerDataOperations.VerifyPayment(itemPrice) == true)
            {
                // Adds the item by its id.
                StoragePlayerDataOperations.AddInventoryItem(currentItem.id, 1);
                Debug.LogError("Куплено");
                panelDialog.SetActiveSafe(false);
            }
        }

        public void DialogDecline()
        {
            panelDialog.SetActiveSafe(false);
        }
    }
}
