using System;
using System.Reflection;
using NUnit.Framework;
using NUnit.Framework.Interfaces;

// The host starts once a process, where the static state still holds its initial values; the tests start it again and
// again in one process, so each test begins with the service layer's static state cleared, as the engine's domain
// reload does.
[assembly: NewSession]

[AttributeUsage(AttributeTargets.Assembly)]
public class NewSessionAttribute : Attribute, ITestAction
{
	public ActionTargets Targets => ActionTargets.Test;

	public void AfterTest(ITest test) { }

	public void BeforeTest(ITest test) => Begin();

	/// Also for a test that restarts the host within itself.
	public static void Begin()
	{
		void Clear(Type type, params string[] fields)
		{
			foreach (var name in fields)
			{
				var f = type.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
				f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			}
		}
		Clear(typeof(ServicesInitializer), "didInit");
		Clear(typeof(Account), "isLoggedIn", "playerID", "LoggedIn", "TitleDataRecieved");
		Clear(typeof(Analytics), "CanLog");
		Clear(typeof(Messaging), "registered");
		Clear(typeof(Purchasing), "isPurchasing", "isRestoringPurchases");
		Clear(typeof(Progress), "AddedNewEntry");
		Clear(typeof(AchievementTracker), "AchievementCompleted");
		Vibrations.canVibrate = true;
		Clear(typeof(GameLogic), "gameData", "sceneRefs", "showInterstitialAd");
		GameLogic.currentPlayers.Clear();
		GameLogic.pickUpsInScene.Clear();
		GameLogic.infoDisplays.Clear();
		PlayerObjectRegistry.players.Clear();
		global::Match.nickname = string.Empty;
		Clear(typeof(global::Match), "usePlayerSkills");
		LobbyUIManager.inMainScreen = true;
		Clear(typeof(LobbyUIManager), "EscapeButtonPressed");
	}
}
