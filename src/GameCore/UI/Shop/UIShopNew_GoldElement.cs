/*
 * Shows one gold package card. Init fills the title and bonus text from a product, rebinds the buy
 * button and tries to show the store price from PurchaseDataCollector. Until a nonzero price and a
 * currency code are available, the card shows a not-loaded marker, blocks buying and retries about
 * once per second from Update.
 */
using GameCore.Common;
using GameCore.Common.MVC;
using GameCore.Packages;
using GameCore.UI.Common;
using Prime31;
using UnityEngine;

namespace GameCore.UI.Shop
{
    public class UIShopNew_GoldElement : MonoBehaviour
    {
        public UILabel priceLabel;
        public UILabel titleLabel;
        public UILabel bonusLabel;

        public GameObject priceNotLoaded;

        public Galvaro.Tools.GalvaroSimpleButton btnBuy;

        /// <summary>
        /// Product shown by this card; it stays null until Init receives data.
        /// </summary>
        UIShopNew_Gold.ProductDataShop currentData;

        /// <summary>
        /// Stays true until a store price is shown. While true it makes the buy click return early
        /// and keeps Update retrying.
        /// </summary>
        bool need_update_price;
        /// <summary>
        /// Starts at 0, so the first Update after Init retries at once.
        /// </summary>
        float try_timer;

        public void Init(UIShopNew_Gold.ProductDataShop data)
        {
            // Null data hides the card and leaves its previous product and handler in place.
            if (data == null)
            {
                gameObject.SetActiveSafe(false);
                return;
            }
            currentData = data;
            need_update_price = true;
            gameObject.SetActiveSafe(true);
            priceLabel.text = string.Empty;
            titleLabel.text = string.Format("{0} золота", data.goldCount);
            bonusLabel.text = string.Format("+{0} в подарок!", data.bonus);

            // Clearing first keeps repeated Init calls from stacking several buy handlers.
            btnBuy.onClick.Clear();
            EventDelegate.Add(btnBuy.onClick, delegate ()
            {
                if (need_update_price == true)
                {
                    return;
                }
            // Uses the data captured by this Init call, not currentData.
            UILogList.Log("BUY = " + data.id, UILogList.Tag.Purchase);
                IAPModule_v02.PurchaseProduct(data.id);
            });

            UpdatePriceLabel();
        }

        void UpdatePriceLabel()
        {
            if (currentData == null)
            {
                return;
            }
            PurchaseDataCollector.ProductData product = PurchaseDataCollector.GetData(currentData.id);
            // Counts as not loaded if the product is missing, the shared currency code is empty or
            // the price is zero.
            if (product == null || string.IsNullOrEmpty(PurchaseDataCollector.ProductData.currency_code) || product.price == 0f)
            {
                priceLabel.text = string.Empty;
                priceNotLoaded.SetActive(true);
            }
            else
            {
                Log.Write("UIShopGold_Item: set with monitor data, price = {0}, id = {1}, str = {2}",
                    currentData.price,
                    currentData.id,
                    product.price_string);

                priceLabel.text = product.price_string;
                need_update_price = false;
                priceNotLoaded.SetActive(false);
            }
        }

        void Update()
        {
            if (need_update_price)
            {
                try_timer -= Time.deltaTime;
                if (try_timer <= 0)
                {
                    // Adds one second instead of resetting to 1, so a late frame shortens the next
                    // wait; for example, -0.2 becomes 0.8.
                    try_timer = try_timer + 1;
                    UpdatePriceLabel();
                }
            }
        }
    }
}
