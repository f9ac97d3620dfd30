/*
 * Loads the named scene after loadTime seconds when isTimed is set, through Start running as a
 * coroutine, or at once through ButtonLoad.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadScene : MonoBehaviour {

	public string sceneName;
	public bool isTimed;
	public float loadTime;

	private IEnumerator Start()
	{
		if (isTimed)
		{
			yield return new WaitForSeconds(loadTime);
			SceneManager.LoadScene(sceneName);
		}
	}

	public void ButtonLoad()
    {
        SceneManager.LoadScene(sceneName);
    }

}
