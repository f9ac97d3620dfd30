/*
 * Drives the tap, drag, swipe and touch gesture components and the state-keyed gesture tracker
 * through a simulated engine, one frame at a time. SetUp resets the driver before each test.
 * Components are built directly or through reflection-set private fields. Small helpers set mouse
 * or touch input and then step a frame, and event callbacks are recorded into lists that are
 * compared with expected sequences. Tests that cover both input kinds run the mouse half first and
 * call Handheld before feeding touches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CALDEZO.Tests;
using NUnit.Framework;
using Rhino.InputHandling.Gesturing;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static UnityEngine.TouchPhase;

public class GestureTests
{
	enum Mode { Menu, Play }
	/// <summary>
	/// Closes the generic tracker over a two-value enum so handlers can be registered per state;
	/// Menu, as the enum's zero value, is the state a fresh tracker starts in.
	/// </summary>
	class ModeTracker : GestureTracker<Mode> { }

	[SetUp]
	public void SetUp() => EngineDriver.Reset();

	static void Handheld() => EngineDriver.SetDevice(RuntimePlatform.Android, DeviceType.Handheld, "Phone", 3072);

	/// <summary>
	/// Fields come as name/value pairs, name first, while SetPrivateField takes value then name, so
	/// each pair is swapped on the call. An odd count makes fields[i + 1] run past the end.
	/// </summary>
	static T Add<T>(params object[] fields) where T : Component
	{
		var c = new GameObject(typeof(T).Name).AddComponent<T>();
		for (var i = 0; i < fields.Length; i += 2) c.SetPrivateField(fields[i + 1], (string)fields[i]);
		return c;
	}

	static Touch T(TouchPhase phase, float x, float y, int id = 0) => new Touch { phase = phase, position = new Vector2(x, y), fingerId = id };
	/// <summary>
	/// Every call is exactly one frame, so a Began/Moved/Ended sequence spans three frames.
	/// </summary>
	static void Touches(params Touch[] touches) { EngineDriver.SetTouches(touches); EngineDriver.Step(); }
	static void Tap(float x, float y) { Touches(T(Began, x, y)); Touches(T(Ended, x, y)); }

	/// <summary>
	/// A null down flag leaves the button as it was, so a call without it continues a hold or a
	/// release; dt defaults to one sixtieth of a second.
	/// </summary>
	static void Mouse(float x, float y, bool? down = null, float dt = 1f / 60f)
	{
		EngineDriver.SetMousePosition(new Vector3(x, y));
		if (down != null) EngineDriver.SetMouseButton(0, down.Value);
		EngineDriver.Step(dt);
	}

	[Test]
	public void MouseTapFiresOnReleaseOrWithIsTouchOnPressAndEndsOnRelease()
	{
		var tap = Add<TapGesture>();
		var got = new List<(string, Vector2, int)>();
		tap.TapReceived += (p, id) => got.Add(("tap", p, id));
		tap.TapEnded += (p, id) => got.Add(("end", p, id));
		// A mouse press alone reports nothing; the tap comes on release, at the release point
		// (7,8) and with id -1.
		Mouse(5, 6, true);
		Assert.IsEmpty(got);
		Mouse(7, 8, false);
		// With IsTouch set, the tap fires on the press at (1,1), and TapEnded waits for the
		// release at (3,3).
		tap.SetPrivateField(true, "IsTouch");
		Mouse(1, 1, true);
		Mouse(2, 2);
		Mouse(3, 3, false);
		Assert.AreEqual(new[] { ("tap", new Vector2(7, 8), -1), ("tap", new Vector2(1, 1), -1), ("end", new Vector2(3, 3), -1) }, got);
	}

	[Test]
	public void TouchTapIsReportedAtItsStartWhenEachAxisMovedLessThanMaxDistance()
	{
		Handheld();
		var tap = Add<TapGesture>();
		var got = new List<(Vector2, int)>();
		tap.TapReceived += (p, id) => got.Add((p, id));
		// Finger 3 strays to x 140 mid-touch but ends 9.9 from its start on each axis, so it still
		// counts and is reported at its start, (100,100).
		Touches(T(Began, 100, 100, 3));
		Touches(T(Moved, 140, 100, 3));
		Touches(T(Ended, 109.9f, 90.1f, 3));
		// A move of exactly 10 on x, and then on y, is rejected, so each axis must stay strictly
		// below the limit.
		Touches(T(Began, 100, 100));
		Touches(T(Ended, 110, 100));
		Touches(T(Began, 100, 100));
		Touches(T(Ended, 100, 90));
		Assert.AreEqual(new[] { (new Vector2(100, 100), 3) }, got);
	}

	[Test]
	public void TouchHeldStillLongerThanMaxTapTimeIsNoTap()
	{
		Handheld();
		var tap = Add<TapGesture>("maxTapTime", 0.2f);
		var taps = 0;
		tap.TapReceived += (p, id) => taps++;
		Touches(T(Began, 0, 0));
		Touches(T(Stationary, 0, 0));
		Touches(T(Ended, 0, 0));
		Assert.AreEqual(1, taps, "held 1/60 s");
		Touches(T(Began, 0, 0));
		// The stationary touch is set once and held for 15 frames, which the message counts as
		// 0.25 s, beyond maxTapTime 0.2.
		EngineDriver.SetTouches(T(Stationary, 0, 0));
		EngineDriver.RunFrames(15);
		Touches(T(Ended, 0, 0));
		Assert.AreEqual(1, taps, "held 0.25 s");
	}

	[Test]
	public void SpacingBetweenTapsIsStrictOnMouseReleaseAndInclusiveOnTouchPress()
	{
		var tap = Add<TapGesture>("minTimeBetweenTouches", 0.5f);
		var taps = new List<float>();
		tap.TapReceived += (p, id) => taps.Add(Time.time);
		// Each call steps 0.25 s: releases land at 0.5, 1.0 and 1.5. The one at 1.0 is exactly 0.5
		// after the accepted tap and is refused; 1.5 is measured from 0.5, not from the refused
		// release.
		for (var i = 0; i < 3; i++) { Mouse(0, 0, true, 0.25f); Mouse(0, 0, false, 0.25f); }
		Assert.AreEqual(new[] { 0.5f, 1.5f }, taps, "the release at 1.0 is not after 0.5 + 0.5");

		Handheld();
		var press = Add<TapGesture>("minTimeBetweenTouches", 0.5f, "IsTouch", true);
		press.TapReceived += (p, id) => taps.Add(Time.time);
		taps.Clear();
		// Time keeps running from 1.5: the press at 1.75 fires at once because IsTouch is set, and
		// the next press at 2.25 is exactly 0.5 later and accepted.
		foreach (var phase in new[] { Began, Ended, Began })
		{
			EngineDriver.SetTouches(T(phase, 0, 0));
			EngineDriver.Step(0.25f);
		}
		Assert.AreEqual(new[] { 1.75f, 2.25f }, taps, "the press at 2.25 is at 1.75 + 0.5");
	}

	[Test]
	public void PressOverTheUIIsDeniedWhenAsked()
	{
		// An EventSystem plus an Image at (50,50) puts a UI graphic under the first press, so only
		// the press at (300,300) becomes a tap.
		new GameObject("EventSystem").AddComponent<EventSystem>();
		new GameObject("Button").AddComponent<Image>().rectTransform.position = new Vector3(50, 50);
		var tap = Add<TapGesture>("DenyTouchOverGUI", true);
		var got = new List<Vector2>();
		tap.TapReceived += (p, id) => got.Add(p);
		Mouse(50, 50, true);
		Mouse(50, 50, false);
		Mouse(300, 300, true);
		Mouse(300, 300, false);
		Assert.AreEqual(new[] { new Vector2(300, 300) }, got);
	}

	[Test]
	public void DragStartsOnceAnAxisReachesTheMinimumAndEndsOnReleaseBeyondIt()
	{
		var drag = Add<DragGesture>();
		var starts = new List<(Vector2 start, Vector2 end, float distance, Vector2 direction)>();
		var ends = new List<Vector2>();
		drag.DragStarted += a => starts.Add((a.startPosition, a.endPosition, a.distance, a.directionFromStartPosition));
		drag.DragEnded += ends.Add;
		Mouse(0, 0, true);
		Mouse(9.9f, 9.9f);
		Assert.IsEmpty(starts, "each axis below 10");
		// (30,40) crosses the minimum: distance 50 = sqrt(30² + 40²), and the direction
		// (-0.6,-0.8) is start minus end divided by 50, pointing back to the start.
		Mouse(30, 40);
		Assert.AreEqual((new Vector2(0, 0), new Vector2(30, 40), 50f, new Vector2(-0.6f, -0.8f)), starts[0]);
		Mouse(30, 40, false);
		Assert.AreEqual(new[] { new Vector2(30, 40) }, ends);
		// A 5-unit move never starts a drag, so its release adds no end.
		Mouse(0, 0, true);
		Mouse(5, 0);
		Mouse(5, 0, false);
		Assert.AreEqual(1, ends.Count, "a release inside the minimum ends nothing");

		Handheld();
		var touchDrag = Add<DragGesture>();
		// Shares the ends list, so the expected list still holds the mouse drag's (30,40).
		touchDrag.DragEnded += ends.Add;
		Touches(T(Began, 0, 0));
		Touches(T(Moved, 0, 10));
		Touches(T(Ended, 0, 10));
		Assert.AreEqual(new[] { new Vector2(30, 40), new Vector2(0, 10) }, ends, "10 is enough");
	}

	[Test]
	public void SwipeNeedsMoreThanTheMinimumOnAnAxisAndATouchSwipeIsMeasuredFromItsOwnStartToItsEnd()
	{
		var mouseSwipe = Add<SwipeGesture>();
		var ends = new List<Vector2>();
		mouseSwipe.SwipeReceived += (s, e) => ends.Add(e.endPos);
		// A move of 10 on each axis gives no swipe; 11 on one axis does.
		Mouse(0, 0, true);
		Mouse(10, 10);
		Mouse(10, 10, false);
		Mouse(0, 0, true);
		Mouse(0, 11);
		Mouse(0, 11, false);
		Assert.AreEqual(new[] { new Vector2(0, 11) }, ends);

		Handheld();
		var swipe = Add<SwipeGesture>();
		var got = new List<SwipeGestureArgs>();
		swipe.SwipeReceived += (s, e) => got.Add(e);
		Touches(T(Began, 0, 0));
		Touches(T(Moved, 50, 0));
		Touches(T(Ended, 50, 0));
		Assert.AreEqual(1, got.Count);
		// The touch swipe runs from its own Began at (0,0) to Ended at (50,0): distance 50,
		// direction (-1,0) as start minus end normalised.
		Assert.AreEqual((new Vector2(0, 0), new Vector2(50, 0), 50f, new Vector2(-1, 0)), (got[0].startPos, got[0].endPos, got[0].distance, got[0].direction));
		Tap(200, 200);
		Assert.AreEqual(1, got.Count, "a touch that did not move");
	}

	[Test]
	public void TouchGestureReportsWhereTheFirstTouchOrAClickBegins()
	{
		var got = new List<Vector2>();
		Add<TouchGesture>().TouchReceived += got.Add;
		Mouse(4, 5, true);
		Mouse(6, 7);
		Handheld();
		Add<TouchGesture>().TouchReceived += got.Add;
		// Two fingers begin in one frame and only the first, (1,2), is reported; the later Moved
		// frame, like the mouse move to (6,7), reports nothing.
		Touches(T(Began, 1, 2), T(Began, 8, 9));
		Touches(T(Moved, 3, 3));
		Assert.AreEqual(new[] { new Vector2(4, 5), new Vector2(1, 2) }, got);
	}

	static ModeTracker Tracker(bool onlyWithinRects)
	{
		Handheld();
		ModeTracker tracker = null;
		// Gets the fields from the generic base type, because reflection on the derived
		// ModeTracker does not return a base class's private fields.
		void Set(string field, object value) => typeof(GestureTracker<Mode>).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(tracker, value);
		// Wiring happens inside Build so that tap, drag and the rect flag are already set when the
		// tracker's own startup runs.
		EngineDriver.Build(() =>
		{
			var go = new GameObject("Gestures");
			tracker = go.AddComponent<ModeTracker>();
			Set("tap", go.AddComponent<TapGesture>());
			Set("drag", go.AddComponent<DragGesture>());
			Set("onlyAllowWithinRectransform", onlyWithinRects);
		});
		return tracker;
	}

	/// <summary>
	/// A vertical drag of three frames, from y to toY at a fixed x.
	/// </summary>
	static void Drag(float x, float y, float toY) { Touches(T(Began, x, y)); Touches(T(Moved, x, toY)); Touches(T(Ended, x, toY)); }

	[Test]
	public void TrackerRoutesTapsAndDragsToTheCurrentStateWhileItIsEnabled()
	{
		var tracker = Tracker(false);
		var got = new List<string>();
		tracker.AddTapReceived(Mode.Menu, (p, id) => got.Add("menu tap"));
		tracker.AddTapReceived(Mode.Play, (p, id) => got.Add("play tap " + p));
		tracker.AddDragStarted(Mode.Play, a => got.Add("play drag " + a.endPosition));
		tracker.AddDragEnded(Mode.Play, p => got.Add("play end " + p));
		// In the default Menu state the tap reaches the menu handler, and the drag is dropped
		// because Menu has no drag handler.
		Tap(1, 1);
		Drag(0, 0, 20);
		tracker.SetCurrentState(Mode.Play);
		Tap(2, 2);
		Drag(0, 0, 20);
		// While Play is disabled the tap at (3,3) is dropped; EnableAll restores it, so (4,4)
		// arrives.
		tracker.DisableState(Mode.Play);
		Tap(3, 3);
		tracker.EnableAll();
		Tap(4, 4);
		Assert.AreEqual(new[] { "menu tap", "play tap (2.0, 2.0)", "play drag (0.0, 20.0)", "play end (0.0, 20.0)", "play tap (4.0, 4.0)" }, got);
	}

	[Test]
	public void GesturesInACurrentStateWithNothingRegisteredAreIgnored()
	{
		var tracker = Tracker(false);
		tracker.AddTapReceived(Mode.Play, (p, id) => { });
		// Console output is captured so the test can show that gestures with no matching handler
		// write nothing; the original writer is restored in finally.
		var console = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		try { Tap(1, 1); Drag(0, 0, 20); }
		finally { Console.SetOut(console); }
		Assert.AreEqual("", output.ToString(), "the default state Menu has no entry");
	}

	[Test]
	public void WithItsFlagTheTrackerPassesOnlyGesturesStartingInTheStatesActiveRects()
	{
		var tracker = Tracker(true);
		var area = new GameObject("Area", typeof(RectTransform)).GetComponent<RectTransform>();
		area.position = new Vector3(50, 50);
		tracker.AddRectransforms(Mode.Play, new[] { area });
		tracker.SetCurrentState(Mode.Play);
		var got = new List<string>();
		tracker.AddTapReceived(Mode.Play, (p, id) => got.Add("tap " + p));
		tracker.AddDragStarted(Mode.Play, a => got.Add("drag " + a.startPosition));
		tracker.AddDragEnded(Mode.Play, p => got.Add("end " + p));
		// Taps and drag starts pass only when they begin on the area: (50,50) and the drag from
		// (90,90) pass, and (300,300) does not.
		Tap(50, 50);
		Tap(300, 300);
		Drag(90, 90, 120);
		Drag(300, 300, 330);
		area.gameObject.SetActive(false);
		Tap(50, 50);
		// The drag that started outside still has its end reported at (300,330), so only taps and
		// starts are filtered; once the area is inactive, a tap on it is dropped.
		Assert.AreEqual(new[] { "tap (50.0, 50.0)", "drag (90.0, 90.0)", "end (90.0, 120.0)", "end (300.0, 330.0)" }, got);
	}
}
