using System;
using System.Collections.Generic;
using UnityEngine;
using BillingStandIn;

/// <summary>
/// In-app purchases through the store's billing service. Lives on the "IAB_Manager" prefab that
/// GameSettings creates, and is kept across scenes.
/// </summary>
public class IABManager : MonoBehaviour
{
    public class ProductDate
    {
        public string ID;
        public string Price;
        public bool Purchased;
    }

    private static IABManager instance;
    public static IABManager Instance { get { return instance; } }

    /// <summary>The products of the last successful query.</summary>
    public List<ProductDate> ProductDates = new List<ProductDate>();

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    /// <summary>
    /// Asks the store for the given products; the callback gets whether the store answered.
    /// </summary>
    public void QuaryInventory(string[] productIds, Action<bool> callback)
    {
        Store.Query(productIds, (bool answered, List<StoreProduct> products) =>
        {
            if (answered)
            {
                ProductDates = new List<ProductDate>();
                foreach (StoreProduct product in products)
                {
                    ProductDates.Add(new ProductDate { ID = product.Id, Price = product.Price, Purchased = product.Purchased });
                }
            }
            callback(answered);
        });
    }

    /// <summary>
    /// Buys a product; the callback gets whether it was paid.
    /// </summary>
    public void OnBuyItem(string productId, Action<bool> callback)
    {
        Store.Purchase(productId, callback);
    }
}
