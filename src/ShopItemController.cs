/*
 * A shop item's IDs, price and ownership; its buy button sends the Android product ID to the
 * purchase manager.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class ShopItemController : MonoBehaviour {
    public ReactiveProperty<string> itemID = new ReactiveProperty<string>("");
    /// <summary>
    /// StoreController.ProcessPurchase matches a finished purchase to its item by this ID and then
    /// sets inCollection.
    /// </summary>
    public string androidID = "";
    public BoolReactiveProperty inCollection = new BoolReactiveProperty(false);
    public bool syncedWithStore = false;
    public ReactiveProperty<float> price = new ReactiveProperty<float>(0f);
    public Text priceField;

    public void OnBuyButton() {
        MyIAPManager.Instance.BuyProductID(androidID);
    }
}
