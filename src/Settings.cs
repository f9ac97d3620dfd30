/*
 * A settings panel that stores the action-button toggle in prefs and marks the lobby as off the
 * main screen while enabled, so Escape triggers the close button.
 */
using UnityEngine;
using UnityEngine.UI;

public class Settings : MonoBehaviour
{
    [SerializeField]
    private Toggle actionToggle;

    [SerializeField]
    private Button closeButton;

    void Awake() 
    {
        actionToggle.isOn = CALDEZO.IO.Prefs.GetBool("ActionButton");

        actionToggle.onValueChanged.AddListener((val) => {
            CALDEZO.IO.Prefs.SetBool("ActionButton", val);
        });
    }

    void OnEnable()
    {
        LobbyUIManager.inMainScreen = false;
    }

    void Update() 
    {
        if(!LobbyUIManager.inMainScreen && Input.GetKeyDown(KeyCode.Escape)) 
        {
            closeButton.onClick?.Invoke();
        }
    }

    void OnDisable() 
    {
        // Restoring the flag stops this panel's Escape check, so it no longer fires the close
        // button.
        LobbyUIManager.inMainScreen = true;
    }
}
