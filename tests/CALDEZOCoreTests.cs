/*
 * Unit tests for the CALDEZO helpers: the Option and Union types with their LINQ forms, function
 * composition and reader-style binding, list, string, flag and range helpers, short-circuiting
 * Rules, the frame-driven Cooldown, the 0/1 bool encoding in Prefs and PlayFab error formatting.
 * One test also launches the built host as a separate process, scripts it through standard input
 * and checks its console output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using CALDEZO;
using CALDEZO.IO;
using NUnit.Framework;
using PlayFab;
using UnityEngine;
using static CALDEZO.Functional;
using static CALDEZO.GameRules;

namespace CALDEZO.Tests
{
	public class CALDEZOCoreTests
	{
		[SetUp]
		public void SetUp() => EngineDriver.Reset();

		[Test]
		public void OptionMatchesMapsBindsAndQueriesAndAMissingOrDestroyedComponentIsNone()
		{
			Option<int> some = 4, none = None;
			Assert.AreEqual("4", some.Match(() => "none", i => i.ToString()));
			Assert.AreEqual("none", none.Match(() => "none", i => i.ToString()));
			Assert.That(some.Map(i => i * 2) == Some(8));
			Assert.That(some.Bind(i => i > 5 ? Some(i) : None) == None);
			Assert.That((from a in some from b in Some(3) select a + b) == Some(7));
			Assert.That((from a in some where a > 5 select a) == None);
			Assert.AreEqual(9, none.GetOrElse(9));
			Assert.That(none.OrElse(some) == some);
			Func<int, int, int> add = (a, b) => a + b;
			// Apply feeds the curried add one Option at a time: 4 then 3 give Some(7), and a None
			// in either place makes the result None.
			Assert.That(Some(add).Apply(some).Apply(Some(3)) == Some(7));
			Assert.That(Some(add).Apply(none).Apply(Some(3)) == None);
			Assert.AreEqual(new[] { 4 }, some.Bind(i => new[] { i }).ToArray());
			Assert.Throws<InvalidOperationException>(() => none.ValueUnsafe());
			// A null reference converts to None, not to a Some holding null.
			Assert.That((Option<string>)(string)null == None);

			var go = new GameObject("Holder", typeof(BoxCollider));
			Assert.That(go.GetComponentSafe<BoxCollider>().IsSome());
			Assert.That(!go.GetComponentSafe<SphereCollider>().IsSome());
			UnityEngine.Object.Destroy(go.GetComponent<BoxCollider>());
			// The step lets the deferred Destroy take effect, after which GetComponentSafe treats
			// the destroyed component as absent.
			EngineDriver.Step();
			Assert.That(!go.GetComponentSafe<BoxCollider>().IsSome());
		}

		[Test]
		public void UnionMatchesTheCaseItWasBuiltWith()
		{
			Assert.AreEqual("int 3", new Union<int, string>(3).Match(i => "int " + i, s => s));
			Assert.AreEqual("text", new Union<int, string>("text").Match(i => "int " + i, s => s));
			Assert.AreEqual(2.5, new Union<int, string, double>(2.5).Match(i => 0, s => 1, d => d));
			Assert.AreEqual('c', new Union<int, string, double, bool, char>('c').Match(fe: c => c));
			// A default Union holds its first case with that type's default value, here int 0.
			Assert.AreEqual("int 0", default(Union<int, string>).Match(i => "int " + i, s => s));
		}

		[Test]
		public void FunctionalHelpersComposeAndDestructure()
		{
			Func<int, int> inc = i => i + 1;
			Func<int, int> dbl = i => i * 2;
			// Compose runs its argument first: (3 + 1) * 2 = 8.
			Assert.AreEqual(8, dbl.Compose(inc)(3));
			Func<int, bool> even = i => i % 2 == 0;
			Assert.That(even.Negate()(3));
			Func<int, int, int> sub = (a, b) => a - b;
			// Apply fixes the first parameter, 10 - 3 = 7; Map then pipes the result through dbl,
			// so (8 - 2) * 2 = 12.
			Assert.AreEqual(7, sub.Apply(10)(3));
			Assert.AreEqual(12, sub.Map(dbl)(8, 2));
			Func<string, int> len = s => s.Length;
			// Both functions read the same input: "abcd" has length 4 and "ABCD" 4, giving 8; Bind
			// likewise passes the input on as env, so 4 + 4 - 1 = 7.
			Assert.AreEqual(8, (from l in len from u in (Func<string, string>)(s => s.ToUpper()) select l + u.Length)("abcd"));
			Assert.AreEqual(7, len.Bind((n, env) => n + env.Length - 1)("abcd"));
			Assert.AreEqual("a1", ("a", 1).First() + ("a", 1).Second());
			Assert.AreEqual(3, (1, 2).Match((a, b) => a + b));
			var dict = new Dictionary<string, int> { ["x"] = 1 };
			Assert.AreEqual(Some(1), dict.Lookup("x"));
			Assert.AreEqual(None, dict.Lookup("y"));
			var ran = 0;
			Action act = () => ran++;
			Assert.AreEqual(unit, act.ToFunc()());
			Assert.AreEqual(1, ran);
		}

		[Test]
		public void ListStringFlagAndRangeHelpers()
		{
			List<int> a = Enumerable.Range(0, 20).ToList(), b = Enumerable.Range(0, 20).ToList();
			// The same seed gives the same order, and for these 20 items that order differs from
			// the sorted start.
			a.Shuffle(42);
			b.Shuffle(42);
			Assert.AreEqual(a, b);
			Assert.AreNotEqual(Enumerable.Range(0, 20), a);
			Assert.AreEqual("one 5", new List<int> { 5 }.Match(() => "empty", x => "one " + x, xs => "many"));
			Assert.AreEqual("many", new List<int> { 5, 6 }.Match(() => "empty", x => "one", xs => "many"));
			Assert.AreEqual("empty", new List<int>().Match(() => "empty", xs => "some"));
			Assert.AreEqual(new List<int> { 2 }, new List<int> { 1 }.AddTo(2).RemoveFrom(1));
			Assert.AreEqual("abc", "abcdef".Truncate(3));
			Assert.That("Shark Jaws".ContainsIgnoreCase("JAWS"));
			// 6 is binary 110, which includes the 2 bit; 4, binary 100, does not.
			Assert.That(Logical.HasFlag(6, 2) && !Logical.HasFlag(4, 2));
			var range = new CALDEZO.Range(1f, 3f);
			// Both ends count as in range. Shifting by 2 moves 1..3 to 3..5, and Volume is the
			// width, 3 - 1 = 2.
			Assert.That(range.IsInRange(3f) && !range.IsInRange(3.1f));
			Assert.AreEqual(5f, range.Shift(2f).Max);
			Assert.AreEqual(2f, range.Volume);
			UnityEngine.Random.InitState(1);
			var r = range.Random();
			Assert.That(r >= 1f && r <= 3f);
		}

		[Test]
		public void RulesPassOnlyWhenEveryRuleHolds()
		{
			var checkedLast = false;
			Assert.That(new Rules().Pass());
			Assert.That(new Rules { () => true, () => true }.Pass());
			// Pass stops at the first false rule, so the second lambda never sets checkedLast; an
			// empty set of rules passes.
			Assert.That(!new Rules { () => false, () => checkedLast = true }.Pass());
			Assert.That(!checkedLast);
		}

		[Test]
		public void CooldownFinishesOnFramesAndRestarts()
		{
			var cooldown = new Cooldown(0.5f, true);
			var done = 0;
			cooldown.Done += () => done++;
			Assert.That(cooldown.IsCoolingDown());
			// 0.3 s into the 0.5 s cooldown, Restart sets the remaining time back to the full 0.5
			// s. Another 0.3 s still leaves it running, and 0.8 s after the restart it has
			// finished and raised Done exactly once.
			EngineDriver.RunFrames(3, 0.1f);
			cooldown.Restart();
			Assert.AreEqual(0.5f, cooldown.TimeRemaining);
			EngineDriver.RunFrames(3, 0.1f);
			Assert.That(cooldown.IsCoolingDown());
			Assert.AreEqual(0, done);
			EngineDriver.RunFrames(5, 0.1f);
			Assert.That(!cooldown.IsCoolingDown());
			Assert.AreEqual(1, done);
			Assert.That(cooldown.TimeElapsed >= 0.5f);
			cooldown.Restart();
			EngineDriver.RunSeconds(1f, 0.1f);
			Assert.AreEqual(2, done);
		}

		[Test]
		public void PrefsStoreBoolsAsZeroOrOne()
		{
			Assert.That(!Prefs.GetBool("Vibrations"));
			Prefs.SetBool("Vibrations", true);
			Assert.AreEqual(1, PlayerPrefs.GetInt("Vibrations"));
			Assert.That(Prefs.GetBool("Vibrations"));
			Prefs.SetBool("Vibrations", false);
			Assert.AreEqual(0, Prefs.GetInt("Vibrations"));
			// Only a stored 1 reads as true; any other integer, here 2, reads as false.
			PlayerPrefs.SetInt("Vibrations", 2);
			Assert.That(!Prefs.GetBool("Vibrations"));
		}

		// The game started as a build is, with an argument after the host's own, playing to the quick match's start.
		static string RunGame(string argument)
		{
			// The prefs file is named per test, and it is deleted once the run is over.
			var prefs = Path.Combine(Path.GetTempPath(), $"prefs-{TestContext.CurrentContext.Test.ID}.txt");
			// dotnet runs Host.dll from the test directory; standard input carries the console
			// commands that tick consent, accept, wait, press play, wait and quit.
			var start = new ProcessStartInfo("dotnet") { WorkingDirectory = TestContext.CurrentContext.TestDirectory, RedirectStandardInput = true, RedirectStandardOutput = true };
			foreach (var arg in new[] { "Host.dll", "--prefs", prefs, argument }) start.ArgumentList.Add(arg);
			using var game = Process.Start(start);
			game.StandardInput.Write("toggle ConsentToggle on\nclick Accept\nwait 1\nclick PlayButton\nwait 0.5\nquit\n");
			// Closing input ends the script. Output is read to the end before WaitForExit, so a
			// full output pipe cannot stall the child process.
			game.StandardInput.Close();
			var output = game.StandardOutput.ReadToEnd();
			game.WaitForExit();
			File.Delete(prefs);
			return output;
		}

		[Test]
		public void TheCommandLinesNetModeIsSplitAtTheFirstDelimiterAndABareOneStartsNothing()
		{
			StringAssert.Contains("Started as server", RunGame("netMode=server=x"));
			var bare = RunGame("netMode");
			StringAssert.Contains("Parsing \"netMode\". NO VALUE FOUND.", bare);
			StringAssert.DoesNotContain("Started as", bare);
		}

		[Test]
		public void PlayFabErrorsAreFormattedWithTheirDetails()
		{
			var error = new PlayFabError
			{
				Error = PlayFabErrorCode.InvalidParams,
				ErrorMessage = "Invalid input",
				HttpCode = 400,
				HttpStatus = "BadRequest",
				ErrorDetails = new Dictionary<string, List<string>> { ["Name"] = new List<string> { "Name too short" }, ["Email"] = new List<string> { "Email missing" } },
			};
			// GetFormattedError puts the detail messages after the error message and a colon,
			// joined by ", "; with no details it is the message alone. GetDetailedError adds
			// Error, Message, HttpCode and HttpStatus lines under it.
			Assert.AreEqual("Invalid input: Name too short, Email missing", error.GetFormattedError());
			Assert.AreEqual("Invalid input", new PlayFabError { ErrorMessage = "Invalid input" }.GetFormattedError());
			var lines = error.GetDetailedError().Split(Environment.NewLine);
			Assert.AreEqual(new[] { "Invalid input: Name too short, Email missing", "Error: InvalidParams", "Message: Invalid input", "HttpCode: 400", "HttpStatus: BadRequest" }, lines);
		}
	}
}
