/*
 * One shop frame: it hides itself for null data, otherwise it shows id, price and gold description
 * and starts a purchase of that product id when buy is pressed.
 */
using GameCore.Common.AudioSystem;

using MiniJSON;

using Prime31;

using UnityEngine;

namespace GameCore.UI.Shop
{
    public class UIShop_Element : MonoBehaviour
    {
        public UILabel labelId;
        public UILabel labelPrice;
        public UILabel labelDescription;

        public Galvaro.Tools.GalvaroSimpleButton btnBuy;

        public void Init(UIShop.ProductDataShop data)
        {
            if (data == null)
            {
                ReactiveUI.SetActiveSafe(gameObject, false);
                return;
            }

            ReactiveUI.SetActiveSafe(gameObject, true);

            labelPrice.text = data.price;
            labelId.text = data.id;
            labelDescription.text = "Вы получите " + data.goldCount + " золота, которое сможете потратить на разные иштяки!";

            // Cleared first so a reused frame does not collect a buy handler per Init; the new
            // handler captures this data.
            btnBuy.onClick.Clear();

            EventDelegate.Add(btnBuy.onClick, () =>
                {
                    UILogList.Log("BUY = " + data.id, UILogList.Tag.Purchase, true);
                    IAPModule_v02.PurchaseProduct(data.id, string.Empty);
                }
            );
        }


    }
}
