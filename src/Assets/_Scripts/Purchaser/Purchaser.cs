using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;

// consumable item - can be bought multiple times
// increases cristal count when bought
public class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static so the store connection outlives this component; a later Purchaser sees
    /// IsInitialized() as true and skips initializing again.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    private bool _hasFocus;
    private bool _itemsInitialized;

    /// <summary>
    /// Product ids are this prefix plus the crystal amount; BuyCristals and ProcessPurchase both
    /// depend on that format.
    /// </summary>
    private string _cristalsItem = "legends_of_akra.cristals.";
    private string _400cristalsItem = "legends_of_akra.cristals.400";
    private string _1500cristalsItem = "legends_of_akra.cristals.1500";
    private string _3000cristalsItem = "legends_of_akra.cristals.3000";
    private string gameId = "YOUR_ADS_GAME_ID";

    void Start()
    {
        InitializePurchasing();
        if (!Advertisement.isInitialized)
        {
            Advertisement.Initialize(gameId);
        }
    }

    public void Enable()
    {
        // From here on, initialization failures are shown to the player; failures during Start
        // before this are only logged.
        _hasFocus = true;
        if (!Advertisement.isInitialized)
        {
            Advertisement.Initialize(gameId);
        }
        // If not yet initialized, OnInitialized syncs and fills the items once the store answers,
        // so no sync is needed here.
        if (!IsInitialized())
        {
            InitializePurchasing();
        }
        else
        {
            // The item list is refreshed only after a server sync; on failure the items are
            // cleared and the offline alert is shown.
            SyncManager.Current().SyncShop((success) =>
            {
                UpdateItems(success);

                if(!success)
                {
                    AlertTool.Current().Display(Translator.Get("[OfflineShop]"), 2);
                }
            });            
        }
    }

    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }
        // Only these three ids are registered, so BuyCristals works only with amounts 400, 1500 or
        // 3000.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(_400cristalsItem, ProductType.Consumable);
        builder.AddProduct(_1500cristalsItem, ProductType.Consumable);
        builder.AddProduct(_3000cristalsItem, ProductType.Consumable);

        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyCristals(int amount)
    {
        // Example: amount 1500 gives "legends_of_akra.cristals.1500".
        BuyProductID(_cristalsItem + amount);
    }

    public void ShowAd()
    {
        var options = new ShowOptions
        {
            resultCallback = result =>
            {
                // Only a fully watched ad pays 10 crystals; a skipped ad gives nothing and shows
                // no alert.
                if(result == ShowResult.Finished)
                {
                    FindObjectOfType<MoneyManager>()?.Add(10);
                    SyncManager.Current().DisplayAchievement("YOUR_AD_ACHIEVEMENT_ID");
                }
                else if (result == ShowResult.Failed)
                {
                    AlertTool.Current().Display(Translator.Get("[OfflineAd]"), 2);
                }
            }
        };

        Advertisement.Show(options);
    }

    void BuyProductID(string productId)
    {
        // A null product makes the nullable comparison false, so an unknown id falls through to
        // the failure log.
        bool isTrue = true;
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product?.availableToPurchase == isTrue)
            {
                // The shop must sync with the server before the store purchase starts; if the sync
                // fails, no purchase is made.
                SyncManager.Current().SyncShop((success) =>
                {
                    if(success)
                    {
                        Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                        // asynchronously.
                        m_StoreController.InitiatePurchase(product);
                    }
                    else
                    {
                        AlertTool.Current().Display(Translator.Get("[OfflineShop]"), 2);
                    }
                });                    
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet.
            // Consider waiting longer or retrying initialization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }


    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        // Both must be set before IsInitialized() returns true.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        // Populates the shop UI as soon as the store is ready, even before Enable is called.
        SyncManager.Current().SyncShop((success) =>
        {
            UpdateItems(success);
        });
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        if(_hasFocus)
        {
            AlertTool.Current().Display(Translator.Get("[OfflineShop]"), 2);
        }
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        if (args.purchasedProduct.definition.id.StartsWith(_cristalsItem, StringComparison.OrdinalIgnoreCase)
            && int.TryParse(args.purchasedProduct.definition.id.Replace(_cristalsItem, string.Empty), out int amount))
        {
            Debug.Log($"ProcessPurchase: PASS. Product: '{args.purchasedProduct.definition.id}'");
            
            FindObjectOfType<MoneyManager>()?.Add(amount);
            SyncManager.Current().DisplayAchievement("YOUR_PURCHASE_ACHIEVEMENT_ID");
            // The consumable item has been successfully purchased, add cristals to the player's in-game score.
        }
        else
        {
            Debug.Log($"ProcessPurchase: FAIL. Unrecognized product: '{args.purchasedProduct.definition.id}'");
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch.  In this example, we always consider a purchase
        // successful when received.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log($"OnPurchaseFailed: FAIL. Product: '{product.definition.storeSpecificId}', PurchaseFailureReason: {failureReason}");
        // Shows the store's failure reason to the player when the message object is in the scene.
        FindObjectOfType<ShopSyncErrorMessage>()?.SetText(failureReason.ToString());
    }
    private void UpdateItems(bool active)
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, which can
        // happen when the sync callback arrives after this object is gone.
        if(this == null)
        {
            return;
        }

        // Sorting by name fixes the order, so item i always shows products.all[i]; the scene's
        // item names must match the product order.
        var items = FindObjectsOfType<PurchaseItem>().OrderBy(i => i.name).ToArray();

        if (!items.Any())
            return;

        for (int i = 0; i < items.Length; i++)
        {
            var item = items[i];
            if (active)
            {
                // Captured per iteration, so each button buys its own product.
                var product = m_StoreController.products.all[i];

                item.Set
                    (product.metadata.localizedTitle,
                    product.metadata.localizedDescription,
                    product.metadata.localizedPriceString,
                    () => { BuyProductID(product.definition.id); });
            }
            else
            {
                item.Clear();
            }
        }
    }
}
