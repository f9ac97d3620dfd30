/*
 * Settings screen behaviour: while open it marks the lobby as off its main screen, so Escape fires
 * the close button. Init restores the vibration toggle from saved prefs, toggling saves the
 * choice, and OpenFaq shows the Helpshift FAQ.
 */
using BreachUI;
using UnityEngine;
using UnityEngine.UI;
using Helpshift;

public class SettingsPanel : MonoBehaviour 
{
	[SerializeField]
	ToggleAction toggle;

	[SerializeField]
	Button closeButton;

	void OnEnable()
	{
		LobbyUIManager.inMainScreen = false;

	}

	void Update()
	{
		if(!LobbyUIManager.inMainScreen)
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				closeButton.onClick?.Invoke();
			}
		}

	}

	void OnDisable()
	{
		LobbyUIManager.inMainScreen = true;

	}

	public void Init()
	{
		if(CALDEZO.IO.Prefs.GetBool("Vibrations"))
		{
			Debug.Log("VIBRATIONS true");
			toggle.offEvents.Invoke();
			toggle.toggleOn = true;
		}
		else
		{
			toggle.onEvents.Invoke();
			toggle.toggleOn = false;
		}
	}

	public void OpenFaq()
	{
		HelpshiftSdk.getInstance().showFAQs();
	}

	public void ToggleVibrations(bool vibrate)
	{
		Vibrations.canVibrate = vibrate;
		CALDEZO.IO.Prefs.SetBool("Vibrations", Vibrations.canVibrate);
	}
}
