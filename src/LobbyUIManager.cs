/*
 * Sets up the rate-this-app prompt when the lobby loads and turns the Escape key into a static
 * event. Awake gives RateBox a platform-specific store link and display conditions. Update raises
 * EscapeButtonPressed on each Escape key-down, so subscribers react without holding a reference to
 * this component.
 */
using PaperPlaneTools;
using Sirenix.OdinInspector;
using UnityEngine;

public class LobbyUIManager : MonoBehaviour {

	public static bool inMainScreen = true;

	public static event System.Action EscapeButtonPressed;

	void Awake () {
	
		RateBoxConditions conditions = new RateBoxConditions ();
		conditions.RequireInternetConnection = true;
		conditions.MinSessionCount = 0;
		conditions.MinCustomEventsCount = 2;
		conditions.DelayAfterInstallInSeconds = 0;
		conditions.DelayAfterLaunchInSeconds = 1;
		// 172800 seconds is 48 hours before a postponed prompt may show again.
		conditions.PostponeCooldownInSeconds = 172800;

		// android

		if (Application.platform == RuntimePlatform.Android) {
			RateBox.Instance.Init ("https://play.google.com/store/apps/details?id=com.example.sharkgame", conditions, null, null);
		}
		// ios
		else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			RateBox.Instance.Init ("https://itunes.apple.com/app/id0000000000", conditions, null, null);
			RateBox.Instance.Settings.UseIOSReview = true;
		} else {
			//default
			RateBox.Instance.Init ("https://play.google.com/store/apps/details?id=com.example.sharkgame", conditions, null, null);
			
		}

		RateBox.Instance.DebugMode = true;
	}

	[Button]
	public void ClearRate(){
		RateBox.Instance.ClearStatistics ();
	}
	
	void Update () {
		if (Input.GetKeyDown (KeyCode.Escape)){
			// The null check skips the raise when nothing has subscribed.
			if (EscapeButtonPressed != null)
				EscapeButtonPressed ();
		}
	}
}
