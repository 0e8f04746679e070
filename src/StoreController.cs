using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class StoreController : MonoBehaviour {
    public static StoreController Instance;

    public List<ShopItemController> allItems;

    IDisposable iapSubscription;

    void Awake() {
        Instance = this;
    }

    /// <summary>
    /// The store opens: the app store is asked for its products, and the prices show once it has
    /// answered.
    /// </summary>
    void OnEnable() {
        MyIAPManager.Instance.InitializeNow();
        iapSubscription = MyIAPManager.iapActive.Subscribe(_ => {
            if (MyIAPManager.iapActive.Value)
                MyIAPManager.Instance.UpdatePrices();
        });
    }

    void OnDisable() {
        iapSubscription.Dispose();
    }

    void OnDestroy() {
        if (Instance == this)
            Instance = null;
    }

    /// <summary>
    /// Called once the store has answered for product _id: the item is owned when _ok.
    /// </summary>
    public static void ProcessPurchase(string _id, bool _ok) {
        ShopItemController item = null;
        if (Instance != null && Instance.allItems != null)
            item = Instance.allItems.Find(si => si.androidID == _id);

        if (_ok && item != null) {
            item.inCollection.Value = true;
            BGM.ShowMSG("Thank you for your purchase, the item has been added to your collection", 3);
        }
        else
            BGM.ShowMSG("The purchase could not be completed", 3);
    }
}
