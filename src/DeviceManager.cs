/*
 * Sets the frame rate and keeps the screen awake at startup. On Android it picks a quality level
 * and resolution from screen size and system memory, once per run. After a short delay it loads
 * LegalNotice or Menu, depending on the stored Consented flag.
 */
using System.Collections;
using CALDEZO.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DeviceManager : MonoBehaviour
{
	[SerializeField] int targetFPS;
	/// <summary>
	/// Static, so it is shared across instances and survives scene loads; quality is chosen only on
	/// the first Awake in a run.
	/// </summary>
	[SerializeField] static bool hasRun;


	private void Awake()
	{
		// Zero stands for an unset inspector value and becomes 30.
		if (targetFPS == 0)
			targetFPS = 30;

		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		var isWindows = Application.platform == RuntimePlatform.WindowsEditor ||
				   Application.platform == RuntimePlatform.WindowsPlayer;

		// On the Windows editor or player, 60 replaces any inspector value.
		if (isWindows) targetFPS = 60;

		Application.targetFrameRate = targetFPS;

		if (!hasRun)
			SetQuality();

		StartCoroutine(LoadScene());
	}

	private IEnumerator LoadScene()
	{
		yield return new WaitForSeconds(0.1f);

		if (!Prefs.GetBool("Consented"))
		{
			SceneManager.LoadScene("LegalNotice");
			yield break;
		}
		else
		{
			SceneManager.LoadScene("Menu");
		}
	}

	void SetQuality()
	{
		hasRun = true;

		// Only Android picks a level here; on other platforms the quality settings are left as
		// they are.
		if (Application.platform == RuntimePlatform.Android)
		{
            // Branches are tried in order and the first match wins. A 1080x2340 screen with 3000
            // MB fails the 1440-width tests and takes the third branch: level 5 at half
            // resolution. A 1200x1800 screen with 2000 MB matches none and falls to the final
            // else: level 5 at full resolution.
            if (Screen.width >= 1440 && Screen.height >= 2960 && SystemInfo.systemMemorySize >= 2500 )
			{
				SetQualityLevel(5);
				ResolutionManager.SetFullRes();
				Debug.Log("Current System Memory: " + SystemInfo.systemMemorySize);
			}

			else if (Screen.width >= 1440 && Screen.height >= 2560 && SystemInfo.systemMemorySize >= 2500)
			{
				SetQualityLevel(5);
				ResolutionManager.SetHalfRes();
				Debug.Log("Current System Memory: " + SystemInfo.systemMemorySize);
			}

			else if (Screen.width >= 1080 && Screen.height >= 1920 && SystemInfo.systemMemorySize >= 2500 )
			{
				SetQualityLevel(5);
				ResolutionManager.SetHalfRes();
				Debug.Log("Current System Memory: " + SystemInfo.systemMemorySize);
			}

            else if (Screen.width >= 1080 && Screen.height >= 1920 && SystemInfo.systemMemorySize >= 1500)
            {
                SetQualityLevel(4);
				ResolutionManager.SetHalfRes();
                Debug.Log("Current System Memory: " + SystemInfo.systemMemorySize);
            }

			else if (Screen.width <= 1080 && Screen.height <= 1920 && SystemInfo.systemMemorySize >= 1500 )
			{
				SetQualityLevel(2);
				ResolutionManager.SetFullRes();
				Debug.Log("Current System Memory: " + SystemInfo.systemMemorySize);
			}

			else if (Screen.width >= 1080 && Screen.height >= 1920 && SystemInfo.systemMemorySize <= 1500 )
			{
				SetQualityLevel(2);
				ResolutionManager.SetHalfRes();
				Debug.Log("Current System Memory: " + SystemInfo.systemMemorySize);
			}

			else if (Screen.width <= 1080 && Screen.height <= 1920 && SystemInfo.systemMemorySize <= 1500)
			{
				// A 720x1280 screen with 1200 MB fails every earlier test and lands here: level 1
				// at half resolution.
				SetQualityLevel(1);
				ResolutionManager.SetHalfRes();
				Debug.Log("Current System Memory: " + SystemInfo.systemMemorySize);

			}
			else if (Screen.width < 1080 && Screen.height < 1920 && SystemInfo.systemMemorySize < 1024)
			{
				SetQualityLevel(1);
				ResolutionManager.SetHalfRes();
				Debug.Log("Current System Memory: " + SystemInfo.systemMemorySize);
			}
			else
			{
				SetQualityLevel(5);
				ResolutionManager.SetFullRes();
				Debug.Log("Current System Memory: " + SystemInfo.systemMemorySize);
			}

		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{

		}

	}

	/// <summary>
	/// The level is an index into the project's quality settings list.
	/// </summary>
	void SetQualityLevel(int level)
	{
		Debug.Log("Setting Quality Level " + level);
		QualitySettings.SetQualityLevel(level);
	}


}
