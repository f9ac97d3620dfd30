/*
 * Picks a localized loading message when enabled: a fixed message in the first ten seconds of
 * play, the first message on the very first run after that, and a random one on later runs. The
 * messages config is only used for its count.
 */
using TMPro;
using UnityEngine;

public class LoadingScreenMessages : MonoBehaviour
{

    [SerializeField] private TMP_Text messageText;
    [SerializeField] private LoadingMessages messagesConfig;
    [SerializeField] private bool isMenu;

    private void OnEnable()
    {
        if (messageText == null)
            return;
        
        if(Time.time < 10f)
        {
            if(messagesConfig.Messages.Count > 0)
                messageText.text = Services.GetTranslationByID(Services.LocalizationTab.Loading, "Txt_Message9");
            return;
        }
        if (PlayerPrefs.HasKey("FirstMessage"))
        {
            if (messagesConfig.Messages.Count > 0)
            {
                // Range excludes its upper bound, so with 5 messages this gives an ID suffix from
                // 1 to 5.
                int randomMessageIndex = Random.Range(0, messagesConfig.Messages.Count) + 1;
                messageText.text = Services.GetTranslationByID(Services.LocalizationTab.Loading, "Txt_Message" + randomMessageIndex);
            }
        }
        else
        {
            if (messagesConfig.Messages.Count > 0)
            {
                messageText.text = Services.GetTranslationByID(Services.LocalizationTab.Loading, "Txt_Message1");
            }
            // Kept in PlayerPrefs, so later enables go to the random branch.
            PlayerPrefs.SetInt("FirstMessage", 1);
        }
    }
}
