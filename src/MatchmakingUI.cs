using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lobby's play panel: a quick match, hosting a party under a code, or joining one by its code.
/// While matchmaking runs it shows the waiting panel with the status, the code and the host's start
/// button; once the match starts the lobby gives way to the match HUD.
/// </summary>
public class MatchmakingUI : MonoBehaviour
{
    [SerializeField] private GameObject playPanel;
    [SerializeField] private Button quickMatchButton;
    [SerializeField] private Button hostButton;
    [SerializeField] private Button joinButton;
    [SerializeField] private TMP_InputField codeField;

    [SerializeField] private GameObject waitingPanel;
    [SerializeField] private TextMeshProUGUI statusText;
    [SerializeField] private TextMeshProUGUI codeText;
    [SerializeField] private Button startMatchButton;
    [SerializeField] private Button cancelButton;
    [SerializeField] private Color errorColor = Color.red;

    [SerializeField] private GameObject matchHud;

    private Matchmaking matchmaking;
    private Color statusColor;

    public void Init(Matchmaking matchmaking)
    {
        this.matchmaking = matchmaking;
        statusColor = statusText.color;

        matchmaking.StatusUpdated += ShowStatus;
        matchmaking.ConnectedToServer += () => ShowStatus(ScriptLocalization.LocalMultiplayer.Txt_WaitingForHostToStart, false);

        quickMatchButton.onClick.AddListener(QuickMatch);
        hostButton.onClick.AddListener(Host);
        joinButton.onClick.AddListener(Join);
        startMatchButton.onClick.AddListener(StartMatch);
        cancelButton.onClick.AddListener(Cancel);

        ShowWaiting(false, false);
    }

    /// <summary>
    /// Called when the match countdown starts on this peer.
    /// </summary>
    public void EnableMatch()
    {
        GameLogic.sceneRefs.Lobby.SetActive(false);
        matchHud.SetActive(true);
    }

    private void QuickMatch()
    {
        ShowWaiting(true, false);
        matchmaking.StartQuickMatchmaking();
    }

    private void Host()
    {
        ShowWaiting(true, true);
        codeText.text = ScriptLocalization.LocalMultiplayer.Txt_ServerCode + ": " + matchmaking.StartAsServer();
    }

    /// <summary>
    /// Codes are the host's four digits.
    /// </summary>
    private void Join()
    {
        var code = codeField.text.Trim();
        if (code.Length != 4 || !int.TryParse(code, out _))
        {
            ShowStatus(ScriptLocalization.LocalMultiplayer.Txt_InvalidServerCode, true);
            return;
        }

        ShowWaiting(true, false);
        ShowStatus(ScriptLocalization.LocalMultiplayer.Txt_AttemptingToConnectToServer, false);
        matchmaking.ConnectToServerViaCode(code);
    }

    private void StartMatch()
    {
        startMatchButton.interactable = false;
        matchmaking.StartMatchAsServer();
    }

    private void Cancel()
    {
        matchmaking.StopMatchmaking();
        ShowWaiting(false, false);
    }

    private void ShowWaiting(bool waiting, bool hosting)
    {
        playPanel.SetActive(!waiting);
        waitingPanel.SetActive(waiting);
        startMatchButton.gameObject.SetActive(hosting);
        startMatchButton.interactable = true;
        codeText.text = string.Empty;
        statusText.text = string.Empty;
    }

    private void ShowStatus(string status, bool isError)
    {
        statusText.text = status;
        statusText.color = isError ? errorColor : statusColor;
    }
}
