/*
 * Opens the configured link with Application.OpenURL when OpenLink is called.
 */
using UnityEngine;

public class OpenURL : MonoBehaviour {

    [SerializeField]
    private string link;

    public void OpenLink()
    {
        Application.OpenURL(link);
    }
}
