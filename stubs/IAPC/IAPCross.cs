// Stand-in for the IAPC billing plug-in (the app store's in-app purchases): the store owns
// nothing and answers every purchase unpaid. Only a test's own call to AddOwnedProduct adds an
// owned product.
using System;
using System.Collections.Generic;

namespace IAPC.Android.Util
{
    public class IAPCrossResult
    {
        public bool IsSuccess;
        public string Message;

        public IAPCrossResult(bool isSuccess, string message)
        {
            IsSuccess = isSuccess;
            Message = message;
        }
    }

    public class Purchase
    {
        public string ProductId;

        public Purchase(string productId)
        {
            ProductId = productId;
        }
    }

    public static class IAPCrossStore
    {
        private static List<Purchase> m_Owned = new List<Purchase>();

        public static void QueryInventory(Action<IAPCrossResult, List<Purchase>> complete)
        {
            complete(new IAPCrossResult(true, "inventory"), new List<Purchase>(m_Owned));
        }

        public static void Purchase(string productId, Action<IAPCrossResult, Purchase> complete)
        {
            complete(new IAPCrossResult(false, "unpaid: no billing service"), null);
        }

        public static void AddOwnedProduct(string productId)
        {
            m_Owned.Add(new Purchase(productId));
        }

        public static void Clear()
        {
            m_Owned.Clear();
        }
    }
}
