using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GameCore.UI.Shop;
using Prime31;

namespace GameCore.Common
{
    /// <summary>
    /// Keeps the store's prices of the gold packs, as the billing module reports them.
    /// </summary>
    public static class PurchaseDataCollector
    {
        public class ProductData
        {
            public float price;
            public string price_string;
            public static string currency_code;
        }

        static Dictionary<string, ProductData> products = new Dictionary<string, ProductData>();

        public static void CollectDataStatic()
        {
            string[] ids = UIShopNew_Gold.listOfProducts.Select(p => p.id).ToArray();
            IAPModule_v02.RequestProductData(ids, list =>
            {
                foreach (IAPProduct product in list)
                {
                    ProductData data = new ProductData();
                    // A price the store does not give stays 0, which the shop shows as not loaded.
                    float.TryParse(product.price, NumberStyles.Float, CultureInfo.InvariantCulture, out data.price);
                    data.price_string = product.price + " " + product.currencyCode;
                    ProductData.currency_code = product.currencyCode;
                    products[product.productId] = data;
                }
            });
        }

        /// <summary>
        /// Null until the store has reported the product.
        /// </summary>
        public static ProductData GetData(string id)
        {
            ProductData data;
            products.TryGetValue(id, out data);
            return data;
        }
    }
}
