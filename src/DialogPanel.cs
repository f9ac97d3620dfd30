/*
 * Runs one shared modal panel that shows a loading image, a message with a continue button, or a
 * two-choice prompt. Each show method activates the blocker and buttons and adds click listeners,
 * and HideDialogPanel deactivates everything and removes every listener, so listeners from
 * repeated show calls pile up until the next hide. Failed rewarded ads and failed purchases
 * produce messages. The escape button opens a quit prompt from the main screen or closes an open
 * dialog.
 */
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class DialogPanel : SerializedMonoBehaviour
{
    [SerializeField]
    private Button continueButton;
    [SerializeField]
    private Button confirmButton;
    [SerializeField]
    private Button cancelButton;
    [SerializeField]
    private GameObject blocker;
    [SerializeField]
    private GameObject messagePanel;
    [SerializeField]
    private TextMeshProUGUI messagePanelText;
    [SerializeField]
    private Image loadingImg;
    /// <summary>
    /// True from any show call until HideDialogPanel; the escape handler reads it to tell whether
    /// there is a dialog to close.
    /// </summary>
    private bool showingDialog;

    void Start()
    {
        Service.Ads.RewardedVideoAdShowFailed += OnRewardedAdShowFailed;
        Service.Purchasing.PurchaseFailed += OnPurchaseFailed;

		LobbyUIManager.EscapeButtonPressed += OnEscapeButtonPressed;
    }

	void OnDestroy()
	{
		// Unsubscribing keeps these static and service events from reaching this panel after it is
		// destroyed.
		Service.Ads.RewardedVideoAdShowFailed -= OnRewardedAdShowFailed;
		Service.Purchasing.PurchaseFailed -= OnPurchaseFailed;
		LobbyUIManager.EscapeButtonPressed -= OnEscapeButtonPressed;
	}

    void OnRewardedAdShowFailed() => ShowMessage("Oops! Error trying to show rewarded ad.");

	void OnEscapeButtonPressed()
	{
		if (LobbyUIManager.inMainScreen)
		{
			// Cleared before prompting, so a second escape press takes the closing branch below
			// instead of opening another prompt.
			LobbyUIManager.inMainScreen = false;
			ShowChoicePrompt(
				() =>
				{
					Application.Quit();
				},
				() =>
				{
					HideDialogPanel();
					// Returning to the main-screen state lets escape open the quit prompt again.
					LobbyUIManager.inMainScreen = true;
				},
				Services.GetTranslationByID(Services.LocalizationTab.Dialog, "Btn_Yes"),
				Services.GetTranslationByID(Services.LocalizationTab.Dialog, "Btn_No"),
				Services.GetTranslationByID(Services.LocalizationTab.Dialog, "Txt_WantToQuit"));
		}
		else if (!LobbyUIManager.inMainScreen && showingDialog)
		{
			HideDialogPanel();
			LobbyUIManager.inMainScreen = true;
		}
	}

    void ShowDialogBlocker()
    {
        showingDialog = true;
        blocker.SetActive(true);
        continueButton.gameObject.SetActive(true);
        // The continue button is shown but inert here; ShowMessage enables it, while
        // ShowLoadingImage leaves it disabled so the loading view cannot be tapped away.
        continueButton.interactable = false;
    }

    [Button("ShowLoadingImage")]
    public void ShowLoadingImage()
    {
        ShowDialogBlocker();
        loadingImg.gameObject.SetActive(true);
        messagePanel.SetActive(false);
        messagePanelText.gameObject.SetActive(false);
        continueButton.interactable = false;
    }

    [Button("ShowMessage")]
    public void ShowMessage(string message)
    {
        // Added on every call and removed only by HideDialogPanel.
        continueButton.onClick.AddListener(() => HideDialogPanel());
        ShowDialogBlocker();
        loadingImg.gameObject.SetActive(false);
        messagePanel.SetActive(true);
        messagePanelText.gameObject.SetActive(true);
        continueButton.interactable = true;
        messagePanelText.text = message;
    }

    [Button("ShowChoicePrompt")]
    void DisplayChoicePrompt(string affirmativeLbl, string negativeLbl, string message)
    {
        // Inspector helper where both choices just close the panel.
        ShowChoicePrompt(() => HideDialogPanel(), () => HideDialogPanel(), affirmativeLbl, negativeLbl, message);
    }

    public void ShowChoicePrompt(UnityAction onConfirm, UnityAction onCancel, string affirmativeLbl, string negativeLbl, string message)
    {
        confirmButton.gameObject.SetActive(true);
        cancelButton.gameObject.SetActive(true);
        confirmButton.onClick.AddListener(onConfirm);
        cancelButton.onClick.AddListener(onCancel);
        // Tapping continue counts as cancelling, and the HideDialogPanel listener that ShowMessage
        // adds runs as well.
        continueButton.onClick.AddListener(onCancel);
        confirmButton.GetComponentInChildren<TextMeshProUGUI>().text = affirmativeLbl;
        cancelButton.GetComponentInChildren<TextMeshProUGUI>().text = negativeLbl;

        // ShowMessage supplies the blocker, message text and continue handling shared with plain
        // messages.
        ShowMessage(message);
    }

    [Button("HideDialogPanel")]
    public void HideDialogPanel()
    {
        blocker.SetActive(false);
        loadingImg.gameObject.SetActive(false);
        messagePanel.SetActive(false);
        messagePanelText.gameObject.SetActive(false);
        // Clearing listeners resets the buttons for the next dialog, including callbacks passed to
        // ShowChoicePrompt.
        confirmButton.onClick.RemoveAllListeners();
        cancelButton.onClick.RemoveAllListeners();
        continueButton.onClick.RemoveAllListeners();
        continueButton.gameObject.SetActive(false);
        confirmButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
        showingDialog = false;
    }

    void OnPurchaseFailed(string prodId, PurchaseFailureReason reason)
    {
        // Failure reasons without a case show no message.
        switch (reason)
        {
            case PurchaseFailureReason.DuplicateTransaction:
                ShowMessage(Services.GetTranslationByID(Services.LocalizationTab.Dialog, "Txt_DuplicateTransaction"));
                break;
            case PurchaseFailureReason.UserCancelled:
                ShowMessage(Services.GetTranslationByID(Services.LocalizationTab.Dialog, "Txt_CanceledPurchase"));
                break;
            case PurchaseFailureReason.PaymentDeclined:
                ShowMessage(Services.GetTranslationByID(Services.LocalizationTab.Dialog, "Txt_PaymentDeclined"));
                break;
            case PurchaseFailureReason.Unknown:
                ShowMessage(Services.GetTranslationByID(Services.LocalizationTab.Dialog, "Txt_UnknownError"));
                break;
            case PurchaseFailureReason.PurchasingUnavailable:
                ShowMessage(Services.GetTranslationByID(Services.LocalizationTab.Dialog, "Txt_PurchasingUnavailable"));
                break;
        }
    }
}
