/*
 * Shows a prize window whose button plays a rewarded ad and that closes itself once the ad is
 * watched. SetUpWindow fills the texts and stores the close callback. ShowWindow wires the ad
 * button, subscribes HideWindow to the successful-watch event and plays the intro. HideWindow
 * removes that wiring, runs the callback and plays the outro, and the subscribed flag tells
 * OnDestroy whether the event handler still needs removing.
 */
using PaperPlaneTools;
using Sirenix.OdinInspector;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RewardedAdWindow : MonoBehaviour
{
    public TextMeshProUGUI title;
    public TextMeshProUGUI prizeAmount;
    public Button rewardedAdButton;
    public Button closeWindowButton;
    public Action WindowClosed;
    private bool subscribed;

    private void OnDestroy()
    {

        if (subscribed)
        {
            Service.Ads.RewardedVideoAdWatchedSuccessfully -= HideWindow;
            subscribed = false;
        }
    }

    private void ShowAd()
    {
        Debug.Log("Showing rewarded ad");
        Service.Ads.ShowRewardedVideoAd();
    }

    [Button("SetUpWindow")]
    public void SetUpWindow(float prizeAmount, string title, Action OnWindowClose)
    {
        Debug.Log("Susbcribing to window close");
        // The callback replaces the one an earlier SetUpWindow gave, so each close runs only the
        // latest set-up's callback.
        WindowClosed = OnWindowClose;
        // The prize float is appended as text, so 50 shows as "+ 50".
        this.prizeAmount.text = "+ " + prizeAmount;
        this.title.text = title;
    }

    [Button("ShowWindow")]
    public void ShowWindow()
    {
        rewardedAdButton.onClick.AddListener(ShowAd);
        // With HideWindow as the handler, a completed ad closes the window and runs WindowClosed.
        Service.Ads.RewardedVideoAdWatchedSuccessfully += HideWindow;
        subscribed = true;
        GetComponent<ViewTransitionEvents>().PlayIntro();
    }

    [Button("HideWindow")]
    public void HideWindow()
    {
        Debug.Log("1 --- " + rewardedAdButton);
        Debug.Log("2 --- " + rewardedAdButton.onClick);
        Debug.Log("3 --- " + this.GetComponent<ViewTransitionEvents>());
        rewardedAdButton.onClick.RemoveListener(ShowAd);
        Service.Ads.RewardedVideoAdWatchedSuccessfully -= HideWindow;

        Debug.Log((WindowClosed == null) + "WINDOW CLOSE NO ACTION");
        // The callback is optional; without one the window still closes.
        if (WindowClosed != null)
        {
            WindowClosed();
        }
        GetComponent<ViewTransitionEvents>().PlayOutro();
        subscribed = false;
    }

    public void TurnOffRewardButton()
    {
        // Hides and disables the button while the window itself stays open.
        rewardedAdButton.image.enabled = false;
        rewardedAdButton.interactable = false;
    }

    public void TurnOnRewardButton()
    {
        rewardedAdButton.image.enabled = true;
        rewardedAdButton.interactable = true;
    }

    private void ShowRateBox()
    {
        // The condition check only chooses a log line; Show is called either way, with localized
        // title, message and button labels and null as the last argument.
        if (PaperPlaneTools.RateBox.Instance.CheckConditionsAreMet())
        {
            Debug.Log("THE RATE BOX IS SUPPOSED TO SHOW BECAUSE CONDITIONS ARE MET");
        }
        else 
        {
            Debug.Log("THE RATE BOX IS NOT SUPPOSED TO SHOW BECAUSE CONDITIONS ARE NOT MET");
        }

        RateBox.Instance.Show(
                Services.GetTranslationByID(Services.LocalizationTab.RateBox, "Txt_Title"), 
                Services.GetTranslationByID(Services.LocalizationTab.RateBox, "Txt_Message"), 
                Services.GetTranslationByID(Services.LocalizationTab.RateBox, "Btn_Confirm"), 
                Services.GetTranslationByID(Services.LocalizationTab.RateBox, "Btn_Postpone"), 
                null
            );
    }
}
