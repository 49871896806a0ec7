/*
 * Caches the product ids that the cross-store inventory reports as owned, and passes purchases
 * through to the store. CheckProductBought answers from that cache alone. It is false for every id
 * until a LoadInventoryIAP callback succeeds. A new purchase shows there only after the next
 * inventory load.
 */
using System.Collections.Generic;
using IAPC.Android.Util;
using UnityEngine;

/// <summary>
/// In-app car purchases: keeps what the store says is owned and forwards purchases to the store.
/// </summary>
public class IAPManager : MonoBehaviour
{
    private static IAPManager m_Instance;
    private static object m_SingletonObject = new object();
    public static IAPManager Instance
    {
        get
        {
            lock (m_SingletonObject)
            {
                if (m_Instance == null)
                {
                    // Created from a Resources prefab on first access; Awake, run during
                    // Instantiate, already sets m_Instance.
                    GameObject prefab = Instantiate(Resources.Load<GameObject>("Prefabs/IAPManager"));
                    m_Instance = prefab.GetComponent<IAPManager>();
                }
                return m_Instance;
            }
        }
    }

    private List<string> m_OwnedProducts = new List<string>();

    void Awake()
    {
        m_Instance = this;
    }

    public void LoadInventoryIAP()
    {
        IAPCrossStore.QueryInventory((IAPCrossResult result, List<Purchase> purchases) =>
        {
            // A failed query keeps the previous list rather than emptying it.
            if (!result.IsSuccess) return;
            m_OwnedProducts.Clear();
            for (int i = 0; i < purchases.Count; ++i)
            {
                m_OwnedProducts.Add(purchases[i].ProductId);
            }
        });
    }

    public bool CheckProductBought(string id)
    {
        return m_OwnedProducts.Contains(id);
    }

    public void PurchaseIAP(string id, System.Action<IAPCrossResult, Purchase> complete)
    {
        IAPCrossStore.Purchase(id, (IAPCrossResult result, Purchase purchase) =>
        {
            Debug.Log("Purchase " + id + ": " + result.Message);
            // complete may be null; the log line is written either way.
            if (complete != null) complete(result, purchase);
        });
    }
}
