/*
 * Sells and restores the game's non-consumable skins and ad-removal item through Unity IAP,
 * validates receipts with PlayFab, and records owned items in Progress. InitializePurchasing
 * registers each itemInfos entry with the store, and OnInitialized stores the controller and
 * extensions that IsInitialized checks. A purchase starts at OnPurchaseClicked, which sets the
 * static isPurchasing flag that ProcessPurchase requires. ParseReceiptJson then routes the receipt
 * to the Google Play, iOS or editor path, and a successful validation ends in GrantItem and
 * TrackPurchase. Restores set isRestoringPurchases, so ProcessPurchase collects product ids
 * instead of validating them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using CALDEZO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class Purchasing : MonoBehaviour, IPurchasing, IStoreListener, UnityEngine.Purchasing.Extension.IStore
{
    /// <summary>
    /// Pairs a store product id with its price in hundredths of a dollar, so 99 becomes 0.99 USD in
    /// TrackPurchase. The same price also reaches PlayFab as PurchasePrice through priceCatalog.
    /// </summary>
    private struct ItemInfo
    {
        public string id;
        public int price;
    }

    /// <summary>
    /// Raised by GrantItems after new ids are added to Progress. It is not raised when every
    /// requested id was already owned.
    /// </summary>
    public System.Action PurchaseGranted;
    /// <summary>
    /// Receives the store-specific product id from OnPurchaseFailed, but the literal "Null" when
    /// validation or the grant cloud script fails. Listeners therefore cannot use the id to find
    /// the product in those cases.
    /// </summary>
    public System.Action<string, PurchaseFailureReason> PurchaseFailed;

    /// <summary>
    /// Catalog of products registered with the store. Ids must be unique, because SetPrices adds
    /// them to a Dictionary and Dictionary.Add throws on a duplicate key.
    /// </summary>
    private readonly ItemInfo[] itemInfos =
    {
        NewItemInfo("03454_boatskin01_motor_tier01", 99),
        NewItemInfo("03454_boatskin02_racing_tier01", 99),
        NewItemInfo("03454_boatskin03_sailing_tier01", 99),
        NewItemInfo("03454_boatskin04_polynesian_tier01", 99),
        NewItemInfo("03454_boatskin05_submarine_tier01", 99),
        NewItemInfo("03454_boatskin06_brody_tier01", 99),
        NewItemInfo("03454_boatskin07_hooper_tier01", 99),
        NewItemInfo("03454_boatskin08_police_tier01", 99),
        NewItemInfo("03454_boatskin09_hunter_tier01", 99),
        
        NewItemInfo("03454_adremoval_micro_tier03", 299),

        NewItemInfo("03454_sharkskin01_mecha_tier01", 99),
        NewItemInfo("03454_sharkskin02_scarred_tier01", 99),
        NewItemInfo("03454_sharkskin03_hammer_tier01", 99),
        NewItemInfo("03454_sharkskin04_goblin_tier01", 99),
        NewItemInfo("03454_sharkskin05_bull_tier01", 99),
        NewItemInfo("03454_sharkskin06_tiger_tier01", 99),
        NewItemInfo("03454_sharkskin07_thresher_tier01", 99),
        NewItemInfo("03454_sharkskin08_whale_tier01", 99),
        NewItemInfo("03454_sharkskin09_baskin_tier01", 99),
        NewItemInfo("03454_sharkskin10_device_tier01", 99),
        NewItemInfo("03454_sharkskin11_holo_tier01", 99),
        
        NewItemInfo("03454_boatskin10_river_tier01", 99)
    };

    /// <summary>
    /// Filled in by OnInitialized. While either field is null, IsInitialized reports false and
    /// OnPurchaseClicked refuses to buy.
    /// </summary>
    public IStoreController controller;
    public IExtensionProvider extensions;
    
    /// <summary>
    /// Collects the product ids that ProcessPurchase receives during an iOS restore. The list is
    /// created in Start, so Start must run before RestorePurchases or ProcessPurchase use it.
    /// </summary>
    private List<string> restoredItems;
    private bool receiptReceived = false;
    private bool goodToGo = false;
    /// <summary>
    /// Id-to-price lookup built from itemInfos. Both PlayFab validators index it by product id, so
    /// every purchasable id must be present here.
    /// </summary>
    Dictionary<string, int> priceCatalog = new Dictionary<string, int>();

    /// <summary>
    /// Static, so every Purchasing instance shares them. They decide how ProcessPurchase treats an
    /// incoming transaction. OnPurchaseClicked sets isPurchasing and clears isRestoringPurchases,
    /// and the iOS restore callback clears isRestoringPurchases.
    /// </summary>
    public static bool isRestoringPurchases = false;
    public static bool isPurchasing = false;

    private static ItemInfo NewItemInfo(string id, int price)
    {
        return new ItemInfo() { id = id, price = price };
    }

    /// <summary>
    /// Allocates restoredItems and fills priceCatalog, both of which later store callbacks read.
    /// </summary>
    void Start()
    {
        restoredItems = new List<string>();
        SetPrices();
    }

    public bool IsInitialized()
    {
        return controller != null && extensions != null;
    }

    void ClearTransactions()
    {
        UnityPurchasing.ClearTransactionLog();
    }

    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Registers each catalog entry as NonConsumable under the same id for both Apple and
        // Google. The Android restore later reads hasReceipt on these products.
        foreach (ItemInfo info in itemInfos)
            builder.AddProduct(info.id, ProductType.NonConsumable, new IDs()
            {
                { info.id, AppleAppStore.Name },
                { info.id, GooglePlay.Name }
            });

        // Initialization finishes asynchronously, so this log runs at once. The controller only
        // becomes available when the store calls OnInitialized.
        UnityPurchasing.Initialize(this, builder);
        Debug.Log("IAP Initialized");
    }

    /// <summary>
    /// Coroutine that waits one frame and then restores owned items. On Android it reads receipts
    /// the controller already holds. On iOS it asks the store to replay transactions, which reach
    /// ProcessPurchase and are collected in restoredItems before the callback grants them.
    /// </summary>
    public IEnumerator RestorePurchases(System.Action success, System.Action failure)
    {
        yield return null;
        isRestoringPurchases = true;
        // Cleared so that ids collected by an earlier restore are not granted again.
        restoredItems.Clear();
        
        if (Application.platform == RuntimePlatform.Android)
        {
            Debug.Log("[[Trying to restore on Android]]");
            var ownedItems = new List<string>();
            
            foreach (var item in controller.products.all)
            {
                // Keeps only products that have a receipt but are not yet in
                // Progress.InventoryIds. Example: an owned skin that is already recorded is
                // skipped.
                if (!Progress.InventoryIds.Contains(item.definition.id) && item.hasReceipt)
                {
                    ownedItems.Add(item.definition.id);
                }
            }

            // Passes isANonPurchase as true, which makes GrantItems also call the
            // GrantPurchasedItem cloud script for the new ids.
            GrantItems(ownedItems.ToArray(), true, success: () => success?.Invoke(), failure: () => failure());
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Debug.Log("<<<<<<[[Trying to restore on IOS]]>>>>>>>>");
            IAppleExtensions m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
            // While isRestoringPurchases is true, ProcessPurchase adds each replayed transaction's
            // id to restoredItems. This callback grants what was collected and then clears the
            // flag.
            m_AppleExtensions.RestoreTransactions((wasSuccessful) => {
                if (wasSuccessful)
                {
                    GrantItems(restoredItems.ToArray(), true);
                    Debug.Log("<<<<<<[[Successfully performed restore on IOS]]>>>>>>>> Size of restoredItems " + restoredItems.Count);
                    success?.Invoke();
                }
                else
                {
                    Debug.Log("<<<<<<[[Failed to restore on IOS]]>>>>>>>>");
                    failure?.Invoke();
                }
                
                isRestoringPurchases = false;
            });
        }
    }


    #region IStoreListener

    /// <summary>
    /// Store callback that supplies the controller and extension provider. Storing both is what
    /// makes IsInitialized true.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;
    }

    /// <summary>
    /// Only logs, so IsInitialized stays false and OnPurchaseClicked keeps refusing purchases.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAP Initialization Failed");
    }

    /// <summary>
    /// Called by the store for each transaction. Every path returns Complete, so the store treats
    /// the transaction as finished whether it was collected for a restore, ignored, or handed to
    /// the asynchronous PlayFab validation.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("Process Purchase Called");
        
        // Restore mode is checked first. Ids are only collected here and are granted later by the
        // restore callback, without receipt validation.
        if (isRestoringPurchases)
        {
            Debug.Log("We are in the process of restoring purchases");
            restoredItems.Add(e.purchasedProduct.definition.id);
            return PurchaseProcessingResult.Complete;
        }
        else if (!isPurchasing)
        {
            Debug.Log("We're likely getting called without the user's permission");
            return PurchaseProcessingResult.Complete;
        }
        
        if (!IsInitialized())
        {
            Debug.Log("Purchasing is not initialized, oddly enough");
            return PurchaseProcessingResult.Complete;
        }

        if (e.purchasedProduct == null)
        {
            Debug.LogWarning("Attempted to process purchase with unknown product. Ignoring");
            return PurchaseProcessingResult.Complete;
        }

        // ParseReceiptJson decodes the receipt as JSON, so an empty receipt is dropped before that
        // step.
        if (string.IsNullOrEmpty(e.purchasedProduct.receipt))
        {
            Debug.LogWarning("Attempted to process purchase with no receipt: ignoring");
            return PurchaseProcessingResult.Complete;
        }

        Debug.Log("Is product null? " + e.purchasedProduct);
        ParseReceiptJson(e.purchasedProduct);
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Forwards the store-specific id and the failure reason to PurchaseFailed subscribers and to
    /// analytics.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        PurchaseFailed?.Invoke(product.definition.storeSpecificId, failureReason);
        Analytics.Purchases.PurchaseFailed(failureReason.ToString());
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    #endregion

    /// <summary>
    /// Entry point for buy buttons. The outcome arrives later through ProcessPurchase or
    /// OnPurchaseFailed, not as a return value.
    /// </summary>
    public void OnPurchaseClicked(string productId)
    {
        Debug.Log("trying to purchase (Purchasing)");
        
        if (IsInitialized())
        {
            Product product = controller.products.WithID(productId);
            // The flags are set before InitiatePurchase because the store answers through
            // ProcessPurchase. That method drops the transaction unless isPurchasing is true, and
            // treats it as a restore while isRestoringPurchases is true.
            isPurchasing = true;
            isRestoringPurchases = false;
            
            if (product != null)
            {
                Debug.Log(string.Format("Purchasing product asynchronously: '{0}'", product.definition.id));
                controller.InitiatePurchase(product.definition.id);
            }
            else
            {
                Debug.Log(string.Format("Purchase Failed. The product '{0}' was either not found or is not available for purchasing.", productId));
            }
        }
        else
        {
            Debug.Log("Purchase Failed. Store not initialized.");
        }
    }

    private void ParseReceiptJson(Product product)
    {
        if (product == null)
        {
            return;
        } 
        // Unwraps the Unity IAP receipt, a JSON object whose Store and Payload fields are read
        // here. On Android the Payload is itself JSON holding Google's json and signature. On iOS
        // the Payload is sent as the receipt data. On any other platform the item is granted
        // without validation.
        var purchase = (Dictionary<string, object>)MiniJson.JsonDecode(product.receipt);
        string store = (string) purchase["Store"];
        string payload = (string) purchase["Payload"];
        
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                Debug.Log($"<color=yellow> Parsing receipt for Android </color>");
                var playStorePurchase = (Dictionary<string, object>)MiniJson.JsonDecode(payload);
                string googleJson = (string)playStorePurchase["json"];
                string googleSig = (string)playStorePurchase["signature"];
                PlayFabProcessPurchaseAndroid(product, googleJson, googleSig);
                break;
            case RuntimePlatform.IPhonePlayer:
                Debug.Log($"<color=yellow> Parsing receipt for IOS </color>");
                PlayFabProcessPurchaseIOS(product, store, payload);
                break;
            default:
                Debug.Log($"<color=yellow> Purchasing through editor </color>");
                PlayFabProcessPurchaseEditor(product, store, payload);
                break;
        }
    }

    private void TrackPurchase(Product product, RuntimePlatform platform)
    {
        // Looks up the catalog entry with First, so the product must exist in itemInfos. Example:
        // a price of 99 gives 99 / 100 = 0.99, which is rounded to two decimals and sent as USD.
        var info = itemInfos.ToList().Where((i) => i.id == product.definition.id).First();
        
        // Casting to double for unity analytics, this will not impact data
        double revenue = (double) info.price;
        revenue /= 100;
        
        // To avoid floating point issues, we'll handle the round here
        revenue = Math.Round(revenue, 2);

        if (Analytics.CanLog)
        {
            // After the processed purchase, we track to adjust
            var adjustEvent = new com.adjust.sdk.AdjustEvent("ADJUST_PURCHASE_EVENT_TOKEN"); // Track Purchase
            adjustEvent.setRevenue(revenue, "USD");
            // The whole receipt string serves as the transaction id.
            adjustEvent.setTransactionId(product.receipt);
            adjustEvent.addPartnerParameter("playfab_id", Account.playerID);
            com.adjust.sdk.Adjust.trackEvent(adjustEvent);
        }

        Analytics.Purchases.PurchaseSuccess(product.definition.id);

        // The receipt is decoded again because the Payload feeds the platform-specific purchase
        // verification. The switch has no default case, so other platforms skip verification.
        var purchase = (Dictionary<string, object>)MiniJson.JsonDecode(product.receipt);
        string payload = (string) purchase["Payload"];
        switch (platform)
        {
            case RuntimePlatform.Android:
                Debug.Log($"<color=yellow> Parsing receipt for Android </color>");
                
                var playStorePurchase = (Dictionary<string, object>)MiniJson.JsonDecode(payload);
                string googleJson = (string)playStorePurchase["json"];

                if (Analytics.CanLog)
                {
                    com.adjust.sdk.purchase.AdjustPurchase.VerifyPurchaseAndroid(product.definition.id, product.definition.id, googleJson, VerificationInfoDelegate, "AdjustPurchase");
                }

                break;
            case RuntimePlatform.IPhonePlayer:
                Debug.Log($"<color=yellow> Parsing receipt for IOS </color>");
                if (Analytics.CanLog)
                {
                    com.adjust.sdk.purchase.AdjustPurchase.VerifyPurchaseiOS(product.receipt, payload, product.definition.id, VerificationInfoDelegate, "AdjustPurchase");
                }
                break;
        }
    }

    private void VerificationInfoDelegate(com.adjust.sdk.purchase.ADJPVerificationInfo verificationInfo)
    {
    }

    #region PlayFab Receipt Validation

    /// <summary>
    /// Sends the iOS receipt with the local currency code and the catalog price to PlayFab. On
    /// success the item is granted with isANonPurchase false, so GrantItems records it in Progress
    /// without calling the cloud script, and the purchase is then tracked. Errors go to
    /// OnValidateError.
    /// </summary>
    void PlayFabProcessPurchaseIOS(Product product, string store, string receiptData)
    {
        Debug.Log("<<<[[Calling PLayfab restore ios purchases]]>>>");
        PlayFabClientAPI.ValidateIOSReceipt(new ValidateIOSReceiptRequest
        {
            CurrencyCode = product.metadata.isoCurrencyCode,
            PurchasePrice = priceCatalog[product.definition.id],
            ReceiptData = receiptData
        }, result =>
        {
            Debug.Log("[[ Playfab Purchase Complete ]]" + "\n Result: " + result.ToString());
            GrantItem(product.definition.id, false);
            TrackPurchase(product, RuntimePlatform.IPhonePlayer);
        },
            error => OnValidateError(product,error));
    }

    /// <summary>
    /// Same flow as the iOS validator, except the catalog price is converted to an unsigned int and
    /// the Google json and signature are sent as separate fields.
    /// </summary>
    void PlayFabProcessPurchaseAndroid(Product product, string googleJson, string googleSig)
    {
        Debug.Log("\n[[ Validating Google Receipt... ]]\n");
        PlayFabClientAPI.ValidateGooglePlayPurchase(new ValidateGooglePlayPurchaseRequest
        {
            CurrencyCode = product.metadata.isoCurrencyCode,
            PurchasePrice = Convert.ToUInt32(priceCatalog[product.definition.id]),
            ReceiptJson = googleJson,
            Signature = googleSig
        }, result =>
        {
            Debug.Log("[[ Playfab Purchase Complete ]]" + "\n Result: " + result.ToString());
            GrantItem(product.definition.id, false);
            TrackPurchase(product, RuntimePlatform.Android);
        },
            error => OnValidateError(product, error));
    }

    /// <summary>
    /// A receipt PlayFab has already seen is treated as owned: the item is granted with
    /// isANonPurchase true, which also runs the grant cloud script, and no failure is reported. Any
    /// other error reports PurchasingUnavailable with the id "Null".
    /// </summary>
    void OnValidateError(Product product, PlayFabError error)
    {
        if (error.Error == PlayFabErrorCode.ReceiptAlreadyUsed)
        {
            Debug.Log("Error Message: " + error.ErrorMessage + " Http Status Code: " + error.HttpCode);
            GrantItem(product.definition.id, true);
        }
        else
        {
            Debug.Log("Error Message: " + error.ErrorMessage + " Http Status Code: " + error.HttpCode);
            PurchaseFailed?.Invoke("Null", PurchaseFailureReason.PurchasingUnavailable);
            Analytics.Purchases.PurchaseFailed(error.GetFormattedError());
        }
    }

    /// <summary>
    /// No receipt is validated here; the item is granted directly and TrackPurchase is not called.
    /// </summary>
    void PlayFabProcessPurchaseEditor(Product product, string googleJson, string googleSig)
    {
        GrantItem(product.definition.id, false);
    }

    #endregion

    /// <summary>
    /// Wraps a single id in an array so it follows the same path as batch grants.
    /// </summary>
    public void GrantItem(string productId, bool isANonPurchase, System.Action success = null, System.Action failure = null, string achievementName = null)
    {
        GrantItems(new[] { productId }, isANonPurchase, success, failure, achievementName);
    }
    
    /// <summary>
    /// Records the ids the player does not already own. When isANonPurchase is true, it also asks
    /// the GrantPurchasedItem cloud script to grant them. Null callbacks are replaced with no-ops
    /// so they can be invoked freely.
    /// </summary>
    public void GrantItems(string[] ids, bool isANonPurchase, System.Action success = null, System.Action failure = null, string achievementName = null)
    {
        success = success ?? (() => { });
        failure = failure ?? (() => { });
        
        Debug.Log("IDS " + ids.Length);
        success?.Invoke();
        
        // Builds a list that can shrink, then removes each id already in Progress.InventoryIds.
        // Example: ids {A, B} with A owned leaves {B}.
        var copyIds = ids.ToList();

        foreach (string id in ids)
        {
            Debug.Log(id);
            if (Progress.InventoryIds.Contains(id))
            {
                copyIds.Remove(id);
            }
        }

        foreach (var id in copyIds)
        {
            Debug.Log("ATTEMPTING TO GRANT " + id);
        }

        Debug.Log("Length of Owned " + copyIds.Count);

        // Early out conditions
        if (copyIds.Count == 0)
            return;

        // Add items to owned
        foreach (var i in copyIds)
        {
            Progress.AddInventoryItem(i);
        }

        // Display debug lines
        foreach (var id in copyIds)
        {
            Debug.Log("GOING TO GRANT " + id);
        }

        // Raised after Progress is updated and before the cloud script result is known.
        PurchaseGranted?.Invoke();
        // The cloud script receives the filtered list, not the original ids.
        var request = new ExecuteCloudScriptRequest()
        {
            FunctionName = "GrantPurchasedItem",
            FunctionParameter = copyIds
        };

        Debug.Log($"<<<[[Calling PLayfab Cloud Script to grant items {isANonPurchase}]]>>>");
        
        if (isANonPurchase)
        {
            PlayFabClientAPI.ExecuteCloudScript(request, result =>
            {
                if (result.Error == null)
                {
                    Debug.Log("Item succesfully granted");
                    success?.Invoke();
                    
                    if (achievementName != null)
                    {
                        int totalMatches = PlayerPrefs.GetInt("TotalMatches");
                        // The achievement is logged against the first requested id together with
                        // the TotalMatches count. GetInt returns 0 when that key is absent.
                        Analytics.Achievements.Unlocked(achievementName, ids[0], totalMatches);
                    }
                }
                else
                {
                    Debug.Log("Cloud Script Error: " + result.Error.Message);
                    failure?.Invoke();
                    // Cloud script errors reach PurchaseFailed as ExistingPurchasePending with the
                    // id "Null".
                    PurchaseFailed?.Invoke("Null", PurchaseFailureReason.ExistingPurchasePending);
                }
            }, error =>
            {
                failure?.Invoke();
                PurchaseFailed?.Invoke("Null", PurchaseFailureReason.ExistingPurchasePending);
                Debug.Log("Error Message: " + error.ErrorMessage + " Http Status Code: " + error.HttpCode);
            });   
        }
    }

    /// <summary>
    /// Copies every catalog price into priceCatalog. A second call on the same instance throws at
    /// the first duplicate key.
    /// </summary>
    private void SetPrices()
    {
        itemInfos.ToList().ForEach((i) =>
            priceCatalog.Add(i.id, i.price)
        );
    }

    #region IStore

    public void Initialize(UnityEngine.Purchasing.Extension.IStoreCallback callback)
    {
        // Keeps the store callback supplied by the purchasing system; the other IStore members
        // only log.
        this.callback = callback;
        Debug.Log("init storecallback");
    }

    private UnityEngine.Purchasing.Extension.IStoreCallback callback;
        
    public void RetrieveProducts(System.Collections.ObjectModel.ReadOnlyCollection<UnityEngine.Purchasing.ProductDefinition> products)
    {
        Debug.Log("Retrieving products");
        products.ToList().ForEach(p =>
        {
            Debug.Log($"From the product REetrieval{p.id}");
        });
    }

    public void Purchase(UnityEngine.Purchasing.ProductDefinition product, string developerPayload)
    {
        Debug.Log("Purchasing products");
    }

    public void FinishTransaction(ProductDefinition product, string transactionId)
    {
        Debug.Log("Finished Transaction ");
    }

    #endregion
}
