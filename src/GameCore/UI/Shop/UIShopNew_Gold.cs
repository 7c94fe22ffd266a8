/*
 * Runs the gold purchase tab. The static listOfProducts holds product descriptions parsed from
 * JSON. Init binds product i to card i, hides extra cards and requests store data for the shown
 * ids; that request's callback only logs. PurchaseSuccess is the static handler that finds a
 * bought product by id and credits its gold plus bonus.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using GameCore.Common.Game.Characters;
using GameCore.Packages;
using GameCore.UI.Common;
using GameCore.Common.MVC;
using Prime31;
using GameCore.Common;
using Galvaro.Tools;
using GameCore.Data;

namespace GameCore.UI.Shop
{
    public class UIShopNew_Gold : MonoBehaviour
    {
        /// <summary>
        /// Fields stay strings as read from JSON; price joins the price and currency values with a
        /// space.
        /// </summary>
        public class ProductDataShop
        {
            public string id;
            public string price;
            public string goldCount;
            public string bonus;

            public ProductDataShop(JSONObject response)
            {
                id = response.GetString("id");
                price = response.GetString("price") + " " + response.GetString("currency");
                goldCount = response.GetString("gold");
                bonus = response.GetString("bonus");
            }
        }

        /// <summary>
        /// Shared product list. Init shows at most elements.Length of its entries, in list order.
        /// </summary>
        public static List<ProductDataShop> listOfProducts = new List<ProductDataShop>();

        public UIShopNew_GoldElement[] elements;

        static UIShopNew_Gold instValue;
        public static UIShopNew_Gold inst
        {
            get
            {
                if (instValue == null)
                {
                    instValue = UIShopNew.instance.GetComponent<UIShopNew_Gold>();
                }
                return instValue;
            }
        }

        /// <summary>
        /// Searches by ordinal id comparison and stops at the first match; an unknown id only
        /// produces the log line.
        /// </summary>
        public static void PurchaseSuccess(string product_id)
        {
            UILogList.Log("Покупка соврешена = " + product_id, UILogList.Tag.Purchase);

            foreach (ProductDataShop pd in listOfProducts)
            {
                if (System.String.Compare(pd.id, product_id) == 0)
                {
                    int goldAll = 0;
                    int bonus = 0;
                    // A value that does not parse becomes 0. For example, gold "500" with bonus
                    // "50" credits 550, while a missing bonus credits just 500.
                    int.TryParse(pd.bonus, out bonus);
                    int.TryParse(pd.goldCount, out goldAll);
                    goldAll = goldAll + bonus;
                    UILogList.Log("### ADD GOLD = " + pd.goldCount + " = " + goldAll.ToString(), UILogList.Tag.Purchase);
                    StoragePlayerDataOperations.AddGold(goldAll);

                    TooltipManager.instance.SetSpeachText(TooltipManager.instance.gameObject, "ПОЛУЧЕНО ЗОЛОТО В РАЗМЕРЕ " + goldAll.ToString() + " !!!", 3, TooltipManager.BubbleDir.Up_HorizontalAuto);
                    break;
                }
            }
        }

        void Awake()
        {
        }

        /// <summary>
        /// Card i shows product i. Only the ids of shown cards go into the store request.
        /// </summary>
        public void Init()
        {
            List<string> list = new List<string>();
            for (int i = 0; i < elements.Length; i++)
            {
                if (i < listOfProducts.Count)
                {
                    elements[i].Init(listOfProducts[i]);
                    elements[i].gameObject.SetActive(true);

                    list.Add(listOfProducts[i].id);
                }
                else
                {
                    elements[i].gameObject.SetActive(false);
                }
            }

            Prime31.IAPModule_v02.RequestProductData(list.ToArray(), DrawPurchaseList);
        }

        /// <summary>
        /// Only logs the ids received; the cards read their displayed prices from
        /// PurchaseDataCollector instead.
        /// </summary>
        void DrawPurchaseList(List<IAPProduct> list)
        {
            Log.WriteToScreen("DrawPurchaseList");
            if (list != null)
            {
                Log.WriteToScreen("list != null");
                foreach (var product in list)
                {
                    Log.WriteToScreen("product list id = " + product.productId);
                }
            }
        }
    }
}
