/*
 * Gates the menu behind a consent toggle: the accept button stays disabled until the toggle is
 * checked, and accepting stores a "Consented" flag through Prefs, then loads the Menu scene after
 * a short delay.
 */
using CALDEZO;
using CALDEZO.IO;
using Sirenix.OdinInspector;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LegalNoticeView : MonoBehaviour
{
    [SerializeField]
    private Toggle consentCheck;

    [SerializeField]
    private Button acceptButton;

    [SerializeField]
    private GameObject[] graphicElements;

    private void Awake()
    {
        foreach (GameObject element in graphicElements)
        {
            element.WithActiveFlag(true);
        }

        // Starts disabled so consent must be given first, and the toggle listener below then
        // mirrors the toggle's state.
        acceptButton.interactable = false;

        consentCheck.onValueChanged.AddListener((bool b) =>
        {
            acceptButton.interactable = b;
        });

        acceptButton.onClick.AddListener(() =>
        {
            Prefs.SetBool("Consented", true);
            StartCoroutine(DelaySceneLoad());
            // Disabled right after the click so repeat presses are not taken during the wait.
            acceptButton.interactable = false;
        });
    }

    private IEnumerator DelaySceneLoad()
    {
        yield return new WaitForSeconds(0.15f);

        SceneManager.LoadScene("Menu");
    }

    // For development testing
    [Button]
    private void DeletePref()
    {
        Prefs.DeleteKey("Consented");
    }
}
