/*
 * Makes this object's Button delete every PlayerPrefs key and then load the scene at build index
 * 3; ResetPrefs alone is also an inspector button.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class ClearPlayerPrefs : MonoBehaviour
{
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            ResetPrefs();
            SceneManager.LoadScene(3);
        });
    }

    [Button("Delete Player Prefs")]
    public void ResetPrefs()
    {
        PlayerPrefs.DeleteAll();
    }


}
