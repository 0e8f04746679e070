/*
 * Registers a fixed catalogue of non-consumable products with Unity Purchasing for the Google Play
 * store, keeps the store controller it gets back, and passes purchase results to the game's shop
 * list. One lazily created instance is handed to Unity Purchasing as its listener. InitializeNow
 * must run, and OnInitialized must arrive, before BuyProductID or UpdatePrices can use the
 * controller. The static iapActive property is the shared readiness flag: it is set true on
 * success and false on failure, and other code can observe it. Purchases are matched to
 * StoreController.Instance.allItems by androidID.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UniRx;

public class MyIAPManager : IStoreListener {
    static bool productsAdded = false;
    public IStoreController controller;
    private IExtensionProvider extensions;

    /// <summary>
    /// Readiness flag read by InitializeNow, OnInitialized and BuyProductID. Being reactive, it
    /// lets other code subscribe to the moment the store becomes usable.
    /// </summary>
    public static BoolReactiveProperty iapActive = new BoolReactiveProperty(false);

    private static MyIAPManager instance;

    /// <summary>
    /// Created on first read, so every caller reaches the same object that InitializeNow registers
    /// as the listener.
    /// </summary>
    public static MyIAPManager Instance {
        get {
            if (instance == null) {
                instance = new MyIAPManager();
            }
            return instance;
        }

        private set { instance = value; }
    }

    public void InitializeNow() {
        // Once initialization has succeeded, further calls do nothing. After a failure the flag is
        // false again, so calling this again retries.
        if (!iapActive.Value) {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance(AppStore.GooglePlay));
            // These 37 IDs, suffixed 1 to 37, must equal the androidID of the shop items.
            // Otherwise UpdatePrices and ProcessPurchase cannot match them.
            builder.AddProduct("com.braterio.trexvip.1", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.2", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.3", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.4", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.5", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.6", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.7", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.8", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.9", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.10", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.11", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.12", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.13", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.14", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.15", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.16", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.17", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.18", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.19", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.20", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.21", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.22", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.23", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.24", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.25", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.26", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.27", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.28", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.29", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.30", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.31", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.32", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.33", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.34", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.35", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.36", ProductType.NonConsumable);
            builder.AddProduct("com.braterio.trexvip.37", ProductType.NonConsumable);
            // The result comes back later, through OnInitialized on success or OnInitializeFailed
            // on error.
            UnityPurchasing.Initialize(this, builder);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        // A second success callback is ignored, so the first controller and extensions are kept.
        if (!iapActive.Value) {
            this.controller = controller;
            this.extensions = extensions;
            iapActive.Value = true;
        }
    }

    /// <summary>
    /// Copies store prices into shop items that are not yet in the collection and that have a
    /// non-empty androidID. For each, it sets the numeric price and the display string and marks
    /// the item as synced. It reads controller, so it needs OnInitialized to have run.
    /// </summary>
    public void UpdatePrices() {
        if (StoreController.Instance.allItems != null && StoreController.Instance.allItems.Count > 0) {
            List<ShopItemController> allItems = StoreController.Instance.allItems.FindAll(si => si.inCollection.Value == false && si.androidID != "");
            foreach (var item in allItems) {
                if (item != null) {
                    item.syncedWithStore = true;
                    // The store gives localizedPrice as a decimal, and the item keeps a float,
                    // hence the cast.
                    item.price.Value = (float)controller.products.WithID(item.androidID).metadata.localizedPrice;
                    item.priceField.text = controller.products.WithID(item.androidID).metadata.localizedPriceString;
                }
            }
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
        Debug.LogError("IAP inialization has failed");
        iapActive.Value = false;
    }

    

    /// <summary>
    /// Returns Complete in every branch, so the store treats the transaction as done whether or not
    /// NM.PurchaseItem's callback has run yet.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
        Debug.LogError("We have purchased ==> " + e.purchasedProduct.definition.id);

        // If a shop item matches the product ID, its itemID goes to NM.PurchaseItem, and only that
        // call's completion reports success (true) to StoreController. An unmatched ID is reported
        // as a failure (false) at once.
        if (StoreController.Instance.allItems.Find(si => si.androidID == e.purchasedProduct.definition.id) != null) {
            Debug.LogError("Found the item in our master list.....");

            NM.PurchaseItem(StoreController.Instance.allItems.Find(si => si.androidID == e.purchasedProduct.definition.id).itemID.Value, false, () => {
                StoreController.ProcessPurchase(e.purchasedProduct.definition.id, true);
            }, null);
        } else
            StoreController.ProcessPurchase(e.purchasedProduct.definition.id, false);

        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// A failed purchase is reported to StoreController the same way as an unmatched product ID:
    /// the ID with false.
    /// </summary>
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p) {
        StoreController.ProcessPurchase(i.definition.id, false);
    }

    /// <summary>
    /// Starts a purchase only when the store is initialized and the product exists and is
    /// purchasable. Each failure path only logs, and the caller is not told.
    /// </summary>
    public void BuyProductID(string productId) {
        if (iapActive.Value) {
            Product product = controller.products.WithID(productId);
            if (product != null && product.availableToPurchase) {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                controller.InitiatePurchase(product);
            } else
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
        }
        else
            Debug.Log("BuyProductID FAIL. Not initialized.");
    }
}
