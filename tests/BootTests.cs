/*
 * Runs the boot flow through Scenes.Start against a prefs file of the test's own. A first start
 * with no stored consent waits 0.1 s and lands on the legal notice. Accepting there stores
 * consent, so a later start on the same file goes straight to the menu.
 */
using System.IO;
using CALDEZO.IO;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The host runs the game in the invariant culture (Program.Main), and so do the tests, whatever the machine's culture.
[assembly: SetCulture("")]

public class BootTests
{
	string prefsFile;

	[SetUp]
	public void SetUp()
	{
		// The name carries the test's ID, so no two tests share stored prefs. Deleting first drops
		// a leftover from an earlier run, and File.Delete does not throw when there is none.
		prefsFile = Path.Combine(Path.GetTempPath(), $"prefs-{TestContext.CurrentContext.Test.ID}.txt");
		File.Delete(prefsFile);
		// This static lives on from test to test, so it is cleared before each.
		GDPRAcceptance.Accepted = false;
	}

	[TearDown]
	public void TearDown() => File.Delete(prefsFile);

	static Button Accept => GameObject.Find("Accept").GetComponent<Button>();

	[Test]
	public void BootWithoutConsentLoadsLegalNoticeAndStampsLoading()
	{
		Scenes.Start(prefsFile);
		Assert.AreEqual(60, Application.targetFrameRate);
		Assert.IsNotEmpty(Prefs.GetString("LoadingTimeStamp"));
		// 0.05 s is short of the 0.1 s delay and 0.15 s is past it, so the two checks bracket the
		// load.
		EngineDriver.RunSeconds(0.05f);
		Assert.AreEqual(Scenes.Boot, SceneManager.GetActiveScene().name, "the load waits 0.1 s");
		EngineDriver.RunSeconds(0.1f);
		Assert.AreEqual(Scenes.LegalNotice, SceneManager.GetActiveScene().name);
	}

	[Test]
	public void ConsentEnablesAcceptWhichStoresItAndLoadsMenuAndASecondStartGoesToMenu()
	{
		Scenes.Start(prefsFile);
		EngineDriver.RunSeconds(0.2f);
		Assert.IsTrue(GameObject.Find("Logo").activeSelf, "graphic elements shown");
		Assert.IsFalse(Accept.interactable);
		Actions.Toggle("ConsentToggle on");
		Assert.IsTrue(Accept.interactable);
		Actions.Toggle("ConsentToggle off");
		Assert.IsFalse(Accept.interactable);
		Actions.Toggle("ConsentToggle on");
		Actions.Click("Accept");
		Assert.IsTrue(Prefs.GetBool("Consented"));
		Assert.IsTrue(GDPRAcceptance.Accepted);
		Assert.IsFalse(Accept.interactable, "a second press can't start another load");
		EngineDriver.RunSeconds(0.1f);
		Assert.AreEqual(Scenes.LegalNotice, SceneManager.GetActiveScene().name, "Menu loads 0.15 s later");
		EngineDriver.RunSeconds(0.1f);
		Assert.AreEqual(Scenes.Menu, SceneManager.GetActiveScene().name);

		Application.Quit();
		// The second start reads the same prefs file, and the consent stored in it makes the boot
		// skip the legal notice.
		NewSessionAttribute.Begin();
		Scenes.Start(prefsFile);
		EngineDriver.RunSeconds(0.2f);
		Assert.AreEqual(Scenes.Menu, SceneManager.GetActiveScene().name);
	}
}
