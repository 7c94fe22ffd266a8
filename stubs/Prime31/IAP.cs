// Stand-in for the Prime31 in-app purchase module: the store knows the asked product ids, and
// no purchase is paid. A purchase succeeds only when a test's own call has set purchasesAllowed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public class IAPProduct
    {
        public string productId;
        // The store's price and currency; this store knows none, so they stay null.
        public string price;
        public string currencyCode;
    }

    public static class IAPModule_v02
    {
        public static bool purchasesAllowed;

        public static void RequestProductData(string[] productIds, Action<List<IAPProduct>> completion)
        {
            var products = new List<IAPProduct>();
            foreach (var id in productIds) products.Add(new IAPProduct { productId = id });
            completion(products);
        }

        public static void PurchaseProduct(string productId, string developerPayload = "")
        {
            Debug.Log("Purchase of " + productId + (purchasesAllowed ? " paid" : " failed: not paid"));
        }
    }
}
