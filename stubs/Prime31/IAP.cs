// Stand-in for the Prime31 in-app purchase module: the store prices the products of its own small
// table, and no purchase is paid. A purchase succeeds only when a test's own call has set
// purchasesAllowed; it is then reported to purchaseSucceeded, which the game sets at start.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public class IAPProduct
    {
        public string productId;
        // The store's price and currency; null for a product the store does not sell.
        public string price;
        public string currencyCode;
    }

    public static class IAPModule_v02
    {
        public static bool purchasesAllowed;

        public static Action<string> purchaseSucceeded;

        static readonly Dictionary<string, string> prices = new Dictionary<string, string>
        {
            ["gold100"] = "0.99", ["gold500"] = "4.49", ["gold1200"] = "8.99",
        };

        public static void RequestProductData(string[] productIds, Action<List<IAPProduct>> completion)
        {
            var products = new List<IAPProduct>();
            foreach (var id in productIds)
            {
                string price;
                bool sold = prices.TryGetValue(id, out price);
                products.Add(new IAPProduct { productId = id, price = price, currencyCode = sold ? "USD" : null });
            }
            completion(products);
        }

        public static void PurchaseProduct(string productId, string developerPayload = "")
        {
            Debug.Log("Purchase of " + productId + (purchasesAllowed ? " paid" : " failed: not paid"));
            if (purchasesAllowed && purchaseSucceeded != null) purchaseSucceeded(productId);
        }
    }
}
