/*
 * Button that buys purchasableItemId through Service.Purchasing, or shows a localized
 * "unavailable" message in the scene's dialog panel when the store is not initialized. The
 * ad-removal button hides itself if that item was already bought. Otherwise it listens to
 * Progress.AddedNewEntry and becomes non-interactable once the purchase is recorded.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;


public class PurchasingButton : Button
{
    public string purchasableItemId;

    private DialogPanel dialogWindow;
    
    protected override void Start()
    {
        base.Start();

        if (purchasableItemId == Progress.NoAdsItemId && Progress.PurchasedNoAds)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            if (purchasableItemId == Progress.NoAdsItemId)
            {
                Progress.AddedNewEntry += CheckToDisable;
            }

            onClick.AddListener(TryToBuy);
            interactable = true;
        }

        StartCoroutine(GetDialogWindow());
    }

    IEnumerator GetDialogWindow()
    {
        // Scene references may not exist yet at Start, so the dialog panel is fetched once they
        // appear. Until then dialogWindow is null.
        yield return new WaitUntil(()=>GameLogic.sceneRefs != null && GameLogic.sceneRefs.DialogPanel != null);
        dialogWindow = GameLogic.sceneRefs.DialogPanel;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (purchasableItemId == Progress.NoAdsItemId)
            Progress.AddedNewEntry -= CheckToDisable;
    }

    void TryToBuy()
    {
        // "None" and an empty id mark a button with no product, so clicking it does nothing.
        if (purchasableItemId != "None" && purchasableItemId != string.Empty)
        {
            Debug.Log($"Trying to purchase {purchasableItemId}");

            if (Service.Purchasing.IsInitialized())
                Service.Purchasing.OnPurchaseClicked(purchasableItemId);
            else
            {
                dialogWindow.ShowMessage(Services.GetTranslationByID(Services.LocalizationTab.Dialog,
                    "Txt_PurchasingUnavailable"));
            }
        }
    }

    void OnPurchaseFailed(string prodId, PurchaseFailureReason failureReason)
    {
    }

    private void CheckToDisable(string id)
    {
        // Ignores which entry was added and checks only whether ad removal is now owned.
        interactable = !Progress.PurchasedNoAds;
        
        IronSource.Agent.hideBanner();
    }
}
