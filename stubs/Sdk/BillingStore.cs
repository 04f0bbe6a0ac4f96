// Stand-in for the app store's in-app billing service that IABManager talks to: a product
// catalogue (product id to price) that the host fills. A query answers each asked id with its
// price and whether it is purchased; a purchase always answers unpaid, and only a test's own call
// to MarkPurchased can make a product purchased.
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;

namespace BillingStandIn
{
    public class StoreProduct
    {
        public string Id;
        public string Price;
        public bool Purchased;
    }

    public static class Store
    {
        private static readonly Dictionary<string, string> catalogue = new Dictionary<string, string>();
        private static readonly HashSet<string> purchased = new HashSet<string>();
        private static int storeStart = -1;

        /// <summary>Each start of the game begins with an empty catalogue and no purchases.</summary>
        private static void Sync()
        {
            if (storeStart != EngineHost.Starts)
            {
                catalogue.Clear();
                purchased.Clear();
                storeStart = EngineHost.Starts;
            }
        }

        public static void AddProduct(string id, string price)
        {
            Sync();
            catalogue[id] = price;
        }

        /// <summary>For tests only: marks a product as bought.</summary>
        public static void MarkPurchased(string id)
        {
            Sync();
            purchased.Add(id);
        }

        /// <summary>Answers the asked ids that are in the catalogue; false without a connection.</summary>
        public static void Query(string[] ids, Action<bool, List<StoreProduct>> callback)
        {
            Sync();
            List<StoreProduct> products = new List<StoreProduct>();
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                callback(false, products);
                return;
            }
            foreach (string id in ids)
            {
                string price;
                if (catalogue.TryGetValue(id, out price))
                {
                    products.Add(new StoreProduct { Id = id, Price = price, Purchased = purchased.Contains(id) });
                }
            }
            callback(true, products);
        }

        /// <summary>No payment is ever taken here, so a purchase answers unpaid.</summary>
        public static void Purchase(string id, Action<bool> callback)
        {
            Sync();
            Debug.Log("[store] purchase of " + id + " not paid");
            callback(false);
        }
    }
}
