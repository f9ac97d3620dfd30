/*
 * Tests input helpers, the follow camera, lighting, UI widgets, timers, screen-resolution logic,
 * audio, logging and bit packing. Each test builds its component in the simulated engine, steps
 * frames with chosen time deltas, and compares recorded events or component state with expected
 * values. AddWith creates components inside EngineDriver.Build, so reflection-set private fields
 * exist before the component's first callbacks; Add is the form with no extra components. Event
 * wraps an Action as a UnityEvent for serialized event fields, and Call reaches private instance
 * methods by name. Expected times and frame numbers count from the state left by the SetUp reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BreachUI;
using CALDEZO.Tests;
using NUnit.Framework;
using Rhino.Gui;
using Rhino.InputHandling;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HelpersTests
{
	/// <summary>
	/// Empty behaviour that only hosts coroutines.
	/// </summary>
	class Runner : MonoBehaviour { }

	[SetUp]
	public void SetUp() => EngineDriver.Reset();

	static T Add<T>(params object[] fields) where T : Component => AddWith<T>(new Type[0], fields);

	// Built as a scene is loaded: the serialized fields are in place before Awake and OnEnable.
	static T AddWith<T>(Type[] with, params object[] fields) where T : Component
	{
		T c = null;
		EngineDriver.Build(() =>
		{
			c = new GameObject(typeof(T).Name, with).AddComponent<T>();
			for (var i = 0; i < fields.Length; i += 2) c.SetPrivateField(fields[i + 1], (string)fields[i]);
		});
		return c;
	}

	/// <summary>
	/// The listener is wrapped in a lambda because AddListener takes a UnityAction, not an Action.
	/// </summary>
	static UnityEvent Event(Action action)
	{
		var e = new UnityEvent();
		e.AddListener(() => action());
		return e;
	}

	/// <summary>
	/// Looks up only non-public instance methods and passes no arguments, so a public or
	/// parameterised method name is not found.
	/// </summary>
	static void Call(object target, string method) => target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);

	[Test]
	public void KeyboardSendsTheDirectionWhileAKeyIsHeldAndOneZeroOnRelease()
	{
		var keys = Add<KeyboardInput>("upKey", KeyCode.W, "downKey", KeyCode.S, "leftKey", KeyCode.A, "rightKey", KeyCode.D);
		var got = new List<Vector2>();
		keys.RegisteredActions += got.Add;
		// An idle first frame with no key held sends nothing.
		EngineDriver.Step();
		EngineDriver.SetKey(KeyCode.W, true);
		// W held two frames sends (0,1) twice; the release sends a single zero, and the second
		// released frame sends nothing.
		EngineDriver.RunFrames(2);
		EngineDriver.SetKey(KeyCode.W, false);
		EngineDriver.RunFrames(2);
		Assert.AreEqual(new[] { new Vector2(0, 1), new Vector2(0, 1), Vector2.zero }, got);
	}

	[Test]
	public void JoystickSourcesForwardPointerPositionsAndGamepadAxes()
	{
		var ui = Add<UITouchTracker>();
		var got = new List<string>();
		ui.TouchDown += p => got.Add("down " + p);
		ui.TouchPosition += p => got.Add("drag " + p);
		ui.TouchUp += p => got.Add("up " + p);
		// The pointer event is built without an EventSystem; the position passes through the down,
		// drag and up events unchanged.
		var at = new PointerEventData(null) { position = new Vector2(1, 2) };
		ui.OnPointerDown(at);
		ui.OnDrag(at);
		ui.OnPointerUp(at);
		Assert.AreEqual(new[] { "down (1.0, 2.0)", "drag (1.0, 2.0)", "up (1.0, 2.0)" }, got);

		var pad = Add<USBControllerTracker>();
		var moves = new List<(Vector2, float)>();
		var fired = 0;
		pad.directionalInput += (d, m) => moves.Add((d, m));
		pad.button1Press += () => fired++;
		EngineDriver.SetAxis("Horizontal", 0.6f);
		EngineDriver.SetAxis("Vertical", 0.8f);
		EngineDriver.Step();
		// Axis values alone send nothing while no joystick name is reported.
		Assert.IsEmpty(moves, "no gamepad connected");
		EngineDriver.SetJoystickNames("Gamepad");
		EngineDriver.RunFrames(2);
		EngineDriver.SetAxis("Horizontal", 0f);
		EngineDriver.SetAxis("Vertical", 0f);
		EngineDriver.SetAxis("Fire1", 1f);
		EngineDriver.RunFrames(2);
		// Four frames give only two entries, so an unchanged axis is not re-sent. The magnitude of
		// (0.6,0.8) is sqrt(0.36 + 0.64) = 1, and Fire1 held for two frames counts as one press.
		Assert.AreEqual(new[] { (new Vector2(0.6f, 0.8f), 1f), (Vector2.zero, 0f) }, moves);
		Assert.AreEqual(1, fired);
	}

	static OnscreenJoyStick JoyStick()
	{
		var stick = new GameObject("JoyStick", typeof(RectTransform));
		var joystick = stick.AddComponent<OnscreenJoyStick>();
		// Wires both trackers into the joystick; callers set the remaining private fields inside
		// their own Build.
		joystick.SetPrivateField(stick.AddComponent<UITouchTracker>(), "touchTracker");
		joystick.SetPrivateField(stick.AddComponent<USBControllerTracker>(), "controllerTracker");
		return joystick;
	}

	[Test]
	public void JoystickTakesAMousePressWithoutTouchesAsATapAndMovesThere()
	{
		OnscreenJoyStick joystick = null;
		EngineDriver.Build(() =>
		{
			joystick = JoyStick();
			joystick.SetPrivateField((RectTransform)joystick.transform, "rectTrans");
			joystick.SetPrivateField(new GameObject("Knob").AddComponent<Image>(), "Knob");
		});
		var taps = new List<Vector2>();
		joystick.Tap += taps.Add;
		// A mouse press with no touches is taken as a tap at (60,70), and the joystick's transform
		// moves to that point in the same frame.
		EngineDriver.SetMousePosition(new Vector3(60, 70));
		EngineDriver.SetMouseButton(0, true);
		EngineDriver.Step();
		Assert.AreEqual(new[] { new Vector2(60, 70) }, taps);
		Assert.AreEqual(new Vector3(60, 70), joystick.transform.position);
	}

	[Test]
	public void InputProcessorTellsTapsFromHoldsOfTwoFingersAndRelaysTheJoystick()
	{
		InputProcessor input = null;
		OnscreenJoyStick joystick = null;
		EngineDriver.Build(() =>
		{
			joystick = JoyStick();
			var go = new GameObject("Input");
			input = go.AddComponent<InputProcessor>();
			input.SetPrivateField(go.AddComponent<TouchTrack>(), "touchTracker");
			input.SetPrivateField(joystick, "joyStick");
			input.SetPrivateField(0.25f, "MaxTapTime");
		});
		// Only the onscreen joystick component is disabled; the gamepad tracker on its object
		// still feeds the stick event asserted at the end.
		joystick.enabled = false;
		var got = new List<string>();
		var at = Vector2.zero;
		input.FingerOneTapped += p => got.Add("1 tap " + p);
		input.FingerOneHoldStarted += p => got.Add("1 hold " + p);
		input.FirstTouchPosition += p => at = p;
		input.FingerOneHoldReleased += () => got.Add("1 released");
		input.FingerTwoTapped += p => got.Add("2 tap " + p);
		input.OnJoyStick += (d, m) => got.Add("stick " + d + " " + m);
		void Frame(float x, float y, int button = -1, bool down = false)
		{
			EngineDriver.SetMousePosition(new Vector3(x, y));
			if (button >= 0) EngineDriver.SetMouseButton(button, down);
			EngineDriver.Step(0.125f);
		}
		// Frames are 0.125 s against MaxTapTime 0.25. This press-release pair lasts one frame and
		// becomes a tap at (10,20); the next press at (30,40) is held across frames and becomes a
		// hold reported at its start.
		Frame(10, 20, 0, true);
		Frame(10, 20, 0, false);
		Frame(30, 40, 0, true);
		Frame(30, 40);
		// Before the hold is recognised, no position has been relayed.
		Assert.AreEqual(Vector2.zero, at, "positions pass only during a hold");
		Frame(35, 45);
		// A right-button press and release during the hold is reported as the second finger's tap
		// at (35,45).
		Frame(35, 45, 1, true);
		Frame(35, 45, 1, false);
		Frame(35, 45, 0, false);
		EngineDriver.SetJoystickNames("Gamepad");
		EngineDriver.SetAxis("Horizontal", 1f);
		EngineDriver.Step();
		Assert.AreEqual(new[] { "1 tap (10.0, 20.0)", "1 hold (30.0, 40.0)", "2 tap (35.0, 45.0)", "1 released", "stick (1.0, 0.0) 1" }, got);
		Assert.AreEqual(new Vector2(35, 45), at);
		// DisableUI deactivates the joystick's whole GameObject, not only the component.
		input.DisableUI();
		Assert.IsFalse(joystick.gameObject.activeSelf);
	}

	[Test]
	public void FollowCamEasesItsRigToTheTargetAndZoomsAfterTheZoomAnimation()
	{
		var cam = AddWith<FollowCam>(new[] { typeof(Camera), typeof(Animator) });
		var target = new GameObject("Boat").transform;
		target.position = new Vector3(10, 0, 20);
		cam.TargettoFollow(target);
		EngineDriver.Step();
		// (5,100,-50) is the midpoint of (0,100,-60) and (10,100,-40): the rig eased half way from
		// the origin to the target in one step, with the camera 100 up and 60 behind. After 30
		// more frames it has settled at the target.
		Assert.AreEqual(new Vector3(5, 100, -50), cam.transform.position, "half way, at the arm's offset");
		EngineDriver.RunFrames(30);
		Assert.AreEqual(new Vector3(10, 100, -40), cam.transform.position);

		var upperArm = cam.transform.parent;
		// Adds an animation event at 0.5 on the CamZoom clip that calls OnCamZoomAnimEnded, so the
		// offset change can wait for it.
		cam.GetComponent<Animator>().AddEvent("CamZoom", 0.5f, cam, nameof(FollowCam.OnCamZoomAnimEnded));
		cam.AddToOffset(0, 0, -20);
		EngineDriver.RunSeconds(0.4f);
		Assert.AreEqual(0f, upperArm.localPosition.z, "waits for the zoom animation's event");
		EngineDriver.RunSeconds(1.2f);
		Assert.AreEqual(-20f, upperArm.localPosition.z, 1e-4f);
		cam.TriggerCamShake();
		Assert.IsTrue(cam.GetComponent<Animator>().GetBool("Shake"));
	}

	[Test]
	public void FaceCameraTurnsItsCanvasToTheMainCameraEveryFrame()
	{
		var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
		camera.transform.position = new Vector3(0, 0, -10);
		var canvas = new GameObject("Canvas");
		var face = Add<FaceCamera>("Canvas", canvas, "updateEveryFrame", true);
		EngineDriver.RunFrames(2);
		// With the canvas at the origin and the camera at z -10, facing the camera gives forward
		// (0,0,-1); moving the camera to x 10 gives (1,0,0).
		Assert.That(canvas.transform.forward == new Vector3(0, 0, -1));
		camera.transform.position = new Vector3(10, 0, 0);
		EngineDriver.Step();
		Assert.That(canvas.transform.forward == new Vector3(1, 0, 0));
		UnityEngine.Object.Destroy(face.gameObject);
		// The extra step lets Destroy, which takes effect at the end of the frame, complete before
		// the camera moves back.
		EngineDriver.Step();
		camera.transform.position = new Vector3(0, 0, -10);
		EngineDriver.Step();
		Assert.That(canvas.transform.forward == new Vector3(1, 0, 0), "no longer turned once destroyed");
	}

	[Test]
	public void MoodChangerSwitchesTheLightingBetweenBoatAndJawsMoods()
	{
		// Each field gets its own channel pattern of v, so two swapped fields would fail the
		// comparison; fogDensity is v / 100.
		MoodChanger.MoodSettings Mood(float v) => new MoodChanger.MoodSettings
		{
			equatorColor = new Color(v, 0, 0), groundColor = new Color(0, v, 0), skyColor = new Color(0, 0, v), shallowColorWaterTint = new Color(v, v, 0),
			deepSeaColorWaterTint = new Color(0, v, v), lightColor = new Color(v, 0, v), fogColor = new Color(v, v, v), fogDensity = v / 100
		};
		// Set first because MoodChanger registers itself as MoodLight on sceneRefs, as the first
		// assertion checks.
		GameLogic.sceneRefs = new GameObject("SceneReferences").AddComponent<SceneReferences>();
		var mood = AddWith<MoodChanger>(new[] { typeof(Light) });
		mood.water = new Material(Shader.Find("Water"));
		mood.lightsource = mood.GetComponent<Light>();
		mood.boat = Mood(0.5f);
		mood.jaws = Mood(0.25f);
		// Shown and Of list the eight values in the same order, so their tuples compare field for
		// field.
		object Shown() => (RenderSettings.ambientEquatorColor, RenderSettings.ambientGroundColor, RenderSettings.ambientSkyColor, mood.water.GetColor("_ShallowColor"),
			mood.water.GetColor("_DeepSeaColor"), mood.lightsource.color, RenderSettings.fogColor, RenderSettings.fogDensity);
		object Of(MoodChanger.MoodSettings m) => (m.equatorColor, m.groundColor, m.skyColor, m.shallowColorWaterTint, m.deepSeaColorWaterTint, m.lightColor, m.fogColor, m.fogDensity);
		EngineDriver.Step();
		Assert.AreSame(mood, GameLogic.sceneRefs.MoodLight);
		Assert.AreEqual(Of(mood.boat), Shown());
		// The jaws mood is applied within the call, with no frame step in between.
		mood.ChangeToJawsMood();
		Assert.AreEqual(Of(mood.jaws), Shown());
	}

	[Test]
	public void DecorScrollsItsOwnTextureCopyAndTurnsOverTime()
	{
		var shared = new Material(Shader.Find("Water"));
		var scroller = AddWith<TextureUVScroller>(new[] { typeof(Renderer) });
		scroller.GetComponent<Renderer>().sharedMaterial = shared;
		scroller.speedY = 0.25f;
		var swing = Add<PingPongRotate>("rotAmount", 30f, "speed", 20f);
		var spin = Add<jalteren.WaterShaderPack.Rotate>();
		spin.Speed = 2f;
		// Four frames of 0.5 s make 2 s: speedY 0.25 gives a y offset of 0.5, while the shared
		// material keeps zero because the scroller writes to its own copy.
		EngineDriver.RunFrames(4, 0.5f);
		Assert.AreEqual(new Vector2(1f, 0.5f), scroller.targetMaterial.GetTextureOffset("_MainTex"));
		Assert.AreEqual(Vector2.zero, shared.GetTextureOffset("_MainTex"));
		// Swing: 20 × 2 s = 40, PingPong(40, 30) = 20, and a y angle of 340 is -20. Spin: 8 after
		// four 0.5 s frames is 2 per frame, not 2 per second.
		Assert.AreEqual(340f, swing.transform.localEulerAngles.y, 1e-3f, "PingPong(40, 30) = 20 degrees back");
		Assert.AreEqual(8f, spin.transform.localEulerAngles.y, 1e-3f, "2 degrees a frame");
	}

	[Test]
	public void FpsCounterShowsTheAverageAndColoursTheCurrentRate()
	{
		var label = AddWith<FPSCounter>(new[] { typeof(TextMeshProUGUI) }).GetComponent<TextMeshProUGUI>();
		// Sixty 0.02 s frames average 50 fps, shown as "50" in yellow; a single 0.01 s frame (100
		// fps) turns it green and a 0.05 s frame (20 fps) red.
		EngineDriver.RunFrames(60, 0.02f);
		Assert.AreEqual(("50", Color.yellow), (label.text, label.color));
		EngineDriver.Step(0.01f);
		Assert.AreEqual(Color.green, label.color);
		EngineDriver.Step(0.05f);
		Assert.AreEqual(Color.red, label.color);
	}

	[Test]
	public void BoatLineRendererDrawsTheColliderRadiusAsAClosedLocalCircle()
	{
		var ring = AddWith<BoatLineRenderer>(new[] { typeof(SphereCollider), typeof(LineRenderer) }, "visibilityPercent", 0.5f);
		var line = ring.GetComponent<LineRenderer>();
		ring.GetComponent<SphereCollider>().radius = 3f;
		ring.CircleRenderer = line;
		ring.LineColor = Color.red;
		line.enabled = false;
		EngineDriver.Step();
		// 129 points are 128 segments plus a closing point that repeats the first, (3,0,0). Index
		// 32 is a quarter turn, (0,0,3), so the circle lies in the local XZ plane; the renderer is
		// re-enabled and visibilityPercent becomes the alpha 0.5.
		Assert.AreEqual((129, false, true), (line.positionCount, line.useWorldSpace, line.enabled));
		Assert.That(line.GetPosition(0) == new Vector3(3, 0, 0) && line.GetPosition(32) == new Vector3(0, 0, 3) && line.GetPosition(128) == new Vector3(3, 0, 0));
		Assert.AreEqual(new Color(1, 0, 0, 0.5f), line.startColor);
		ring.SetLineWidth(2f);
		Assert.AreEqual(2f, line.startWidth);
		ring.DisableCircle();
		Assert.IsFalse(line.enabled);
	}

	[Test]
	public void TimeManagementSlowsToAStopWaitsThenRecovers()
	{
		var returned = new List<float>();
		var slow = Add<TimeManagement>("slowdownPercent", 0.25f, "reductionTimeSpeed", 0.25f, "reductionPercent", 0.5f, "recoveryTimeSpeed", 0.25f,
			"recoveryPercent", 0.5f, "timePause", 0.5f, "ReturnTimeToNormal", Event(() => returned.Add(Time.unscaledTime)));
		slow.SlowDownToStopTime();
		var scales = new List<float>();
		for (var i = 0; i < 6; i++)
		{
			// Steps are 0.25 s: the scale drops to 0.5 and then 0.25, holds there, and climbs back
			// through 0.5 to 1. The callback fires on the fourth step at unscaled time 1.0, before
			// the scale rises.
			EngineDriver.Step(0.25f);
			scales.Add(Time.timeScale);
		}
		Assert.AreEqual(new[] { 0.5f, 0.25f, 0.25f, 0.25f, 0.5f, 1f }, scales);
		Assert.AreEqual(new[] { 1f }, returned);
	}

	[Test]
	public void EventHelpersFireOnTheirCallsAndDelays()
	{
		var got = new List<string>();
		var timed = Add<TimedEvent>("Events", Event(() => got.Add("timed")), "delay", 0.5f);
		var enabled = Add<OnEnabled>("Enable", Event(() => got.Add("enabled")), "enableDelayTime", 0.25f);
		// OnDisabled fires on deactivation and UnityEventComponent on Invoke, both before any
		// step; OnEnabled waits its 0.25 s delay.
		Add<OnDisabled>("Disabled", Event(() => got.Add("disabled"))).gameObject.SetActive(false);
		Add<UnityEventComponent>("handlers", Event(() => got.Add("invoked"))).Invoke();
		// Two triggers give two "timed" entries after 0.5 s, so the second call adds to the first
		// rather than replacing it.
		timed.TriggerTimedEvent();
		timed.TriggerTimedEvent();
		EngineDriver.Step(0.25f);
		Assert.AreEqual(new[] { "disabled", "invoked", "enabled" }, got);
		EngineDriver.Step(0.25f);
		Assert.AreEqual(new[] { "disabled", "invoked", "enabled", "timed", "timed" }, got);
		// Deactivating and reactivating starts the OnEnabled delay again, and it fires after
		// another 0.25 s.
		enabled.gameObject.SetActive(false);
		enabled.gameObject.SetActive(true);
		EngineDriver.Step(0.25f);
		Assert.AreEqual("enabled", got.Last());
	}

	[Test]
	public void DelayedEventCountsDownOnItsWidgetsInRealTimeThenFires()
	{
		var fired = 0;
		var slider = new GameObject("Slider").AddComponent<Slider>();
		var text = new GameObject("Text").AddComponent<Text>();
		var radial = new GameObject("Radial").AddComponent<Image>();
		var delayed = Add<DelayedEvent>("delayInSeconds", 2f, "directionToCount", CountDirection.Decending, "slider", slider, "text", text,
			"radialImage", radial, "delayedEvents", Event(() => fired++));
		// Time scale is zero, yet the countdown advances, so it runs on real time.
		Time.timeScale = 0f;
		EngineDriver.Step(0.25f);
		delayed.InvokeDelayed();
		// 0.875 is 1.75 s left of 2 s; the text shows the remaining seconds rounded up (1.75 gives
		// "2", 0.75 gives "1").
		Assert.AreEqual((0.875f, "2", 0.875f), (slider.value, text.text, radial.fillAmount));
		EngineDriver.RunFrames(4, 0.25f);
		Assert.AreEqual((0.375f, "1", 0.375f), (slider.value, text.text, radial.fillAmount));
		EngineDriver.RunFrames(3, 0.25f);
		// Three frames later nothing has fired; the event comes on the following frame.
		Assert.AreEqual(0, fired);
		EngineDriver.Step(0.25f);
		Assert.AreEqual(1, fired);

		Time.timeScale = 1f;
		delayed.gameObject.SetActive(false);
		delayed.InvokeDelayed();
		EngineDriver.RunFrames(8, 0.25f);
		Assert.AreEqual(2, fired, "inactive: called after the delay without a countdown");

		// Under an inactive parent, activeSelf is true but the object is not active in the
		// hierarchy; it still fires after 2 s.
		var parent = new GameObject("Parent");
		parent.SetActive(false);
		delayed.transform.SetParent(parent.transform);
		delayed.gameObject.SetActive(true);
		delayed.InvokeDelayed();
		EngineDriver.RunFrames(8, 0.25f);
		Assert.AreEqual(3, fired, "under an inactive parent");
	}

	[Test]
	public void ViewTransitionsActivatePlayAndDeactivateAfterTheOutro()
	{
		var got = new List<string>();
		var view = Add<ViewTransitionEvents>("intro", Event(() => got.Add("intro")), "outro", Event(() => got.Add("outro")));
		view.gameObject.SetActive(false);
		// PlayIntro reactivates the inactive object itself, then runs its event.
		view.PlayIntro();
		Assert.IsTrue(view.gameObject.activeSelf);
		view.PlayOutro();
		// The outro deactivates the object on the third 0.25 s frame: it is still active after two
		// frames and inactive after the third.
		EngineDriver.RunFrames(2, 0.25f);
		Assert.IsTrue(view.gameObject.activeSelf);
		EngineDriver.Step(0.25f);
		Assert.IsFalse(view.gameObject.activeSelf);
		view.PlayIntro();
		view.PlayOutro();
		EngineDriver.Step(0.25f);
		// An intro played during a pending outro keeps the object active past that outro's delay.
		view.PlayIntro();
		EngineDriver.RunFrames(3, 0.25f);
		Assert.IsTrue(view.gameObject.activeSelf, "back before the outro's delay ran out");
		Assert.AreEqual(new[] { "intro", "outro", "intro", "outro", "intro" }, got);
	}

	[Test]
	public void LoadingScreenShowsATipAndItsPictureThenFadesOut()
	{
		var picture = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
		EngineDriver.RegisterResource("Loading", picture);
		var holder = new GameObject("Holder").AddComponent<Image>();
		var tip = new GameObject("Tip").AddComponent<Text>();
		var loading = Add<LoadingScreen>("ImageName", "Loading", "screenHolder", holder, "LoadingGo", new GameObject("Overlay"), "tipMessages", new[] { "Eat boats" }, "currentText", tip);
		var fadedOut = 0;
		loading.ScreenFadedOut += () => fadedOut++;
		// The single tip and the picture registered as "Loading" are shown at once; after 1.5 s
		// the screen has faded once, its sprite is cleared and its holder is inactive.
		loading.OpenLoadingScreen(0f);
		Assert.AreEqual(("Eat boats", picture, true), (tip.text, holder.sprite, holder.gameObject.activeSelf));
		EngineDriver.RunSeconds(1.5f);
		Assert.AreEqual((1, (Sprite)null, false), (fadedOut, holder.sprite, holder.gameObject.activeSelf));
	}

	[Test]
	public void ObjectsHideOrGoOnTimeAndFollowTheirParent()
	{
		var hide = Add<DisableTimed>("disableAfterSeconds", 0.5f);
		var gone = Add<DisableTimed>("disableAfterSeconds", 0.5f, "destroy", true);
		var destroyed = Add<DestroyTimed>("destroyTime", 0.75f);
		var parent = new GameObject("Parent");
		var child = new GameObject("Child");
		Add<EnabledConstraint>("parent", parent, "child", child, "active", true);
		parent.SetActive(false);
		EngineDriver.Step(0.25f);
		// After 0.25 s the child already follows its inactive parent, while the timed object is
		// still active.
		Assert.AreEqual((true, false), (hide.gameObject.activeSelf, child.activeSelf));
		EngineDriver.Step(0.25f);
		// Comparing with null uses the engine's overload, which is true for destroyed objects. At
		// 0.5 s the destroying DisableTimed is gone but DestroyTimed, set to 0.75 s, is not; two
		// more frames remove it.
		Assert.AreEqual((false, true, false), (hide.gameObject.activeSelf, gone == null, destroyed == null));
		EngineDriver.RunFrames(2, 0.25f);
		Assert.IsTrue(destroyed == null, "0.75 s after its Start");

		var animator = new GameObject("Popup").AddComponent<Animator>();
		var onEnd = ScriptableObject.CreateInstance<DisableOnStateEnd>();
		// A normalized time of 0.8 keeps the object active and 0.81 deactivates it, so the cut-off
		// lies just above 0.8.
		onEnd.OnStateUpdate(animator, new AnimatorStateInfo { normalizedTime = 0.8f }, 0);
		Assert.IsTrue(animator.gameObject.activeSelf);
		onEnd.OnStateUpdate(animator, new AnimatorStateInfo { normalizedTime = 0.81f }, 0);
		Assert.IsFalse(animator.gameObject.activeSelf);
	}

	/// <summary>
	/// Records the frame in which the yield instruction lets the coroutine continue.
	/// </summary>
	static IEnumerator Wait(object instruction, List<int> done)
	{
		yield return instruction;
		done.Add(Time.frameCount);
	}

	[Test]
	public void YieldHelpersWaitForFramesOrTheirConditionUntilTheTimeout()
	{
		var runner = new GameObject("Runner").AddComponent<Runner>();
		var done = new List<int>();
		var ready = false;
		EngineDriver.Step(0.25f);
		runner.StartCoroutine(Wait(new WaitForFrames(3), done));
		runner.StartCoroutine(Wait(new WaitUntilWithTimeout(() => false, 1f), done));
		runner.StartCoroutine(Wait(new WaitWhileWithTimeout(() => true, 1f), done));
		runner.StartCoroutine(Wait(new WaitUntilWithTimeout(() => ready, 1f), done));
		// The last two waits depend on ready, which turns true after one more frame; the first
		// three can only finish by frame count or timeout.
		runner.StartCoroutine(Wait(new WaitWhileWithTimeout(() => !ready, 1f), done));
		EngineDriver.Step(0.25f);
		ready = true;
		EngineDriver.RunFrames(4, 0.25f);
		Assert.AreEqual(new[] { 3, 3, 4, 4, 4 }, done, "started in frame 1: ready in frame 3; three frames, or 1 s of 0.25 s frames, in frame 4");
	}

	[Test]
	public void ToggleActionAlternatesItsEvents()
	{
		var got = new List<string>();
		var toggle = Add<ToggleAction>();
		toggle.toggleOn = true;
		toggle.onEvents = Event(() => got.Add("on"));
		toggle.offEvents = Event(() => got.Add("off"));
		// Three toggles alternate on, off, on. The first CallOffActionIfOn fires off, and the
		// second finds it already off.
		toggle.CallNextToggleableAction();
		toggle.CallNextToggleableAction();
		toggle.CallNextToggleableAction();
		toggle.CallOffActionIfOn();
		toggle.CallOffActionIfOn();
		Assert.AreEqual(new[] { "on", "off", "on", "off" }, got);
	}

	[Test]
	public void ResolutionManagerPicksTheAspectRatioOfTheCameraAndTheScalerItsScale()
	{
		var camera = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
		Add<ResolutionManager>("targetCamera", camera);
		// Select is lazy, so each SetResolution runs inside ToArray right before its ratio is
		// read. A landscape 2000x1000 still picks 19.5x9, and a landscape ratio of 1.7 picks 16x9
		// while 1.699 falls to 4x3.
		var picked = new[] { (1080, 1920), (1125, 2436), (1000, 2000), (2000, 1000), (630, 1000), (1700, 1000), (1536, 2048), (1699, 1000) }
			.Select(s => { Screen.SetResolution(s.Item1, s.Item2, true); return ResolutionManager.CurrentAspectRatio; });
		Assert.AreEqual(new[] { AspectRatio._16x9, AspectRatio._19_5x9, AspectRatio._19_5x9, AspectRatio._19_5x9, AspectRatio._16x9, AspectRatio._16x9,
			AspectRatio._4x3, AspectRatio._4x3 }, picked.ToArray());

		Screen.SetResolution(1080, 1920, true);
		var scales = new List<ScaleByAspectRatio>
		{
			new ScaleByAspectRatio { ratio = AspectRatio._4x3, portraitScale = new Vector2(4, 4) },
			new ScaleByAspectRatio { ratio = AspectRatio._16x9, scale = new Vector2(1, 1), portraitScale = new Vector2(0.8f, 0.9f) }
		};
		// At 1080x1920 the 16x9 portrait entry applies, setting x and y to (0.8,0.9) while z keeps
		// its 2.
		var scaler = AddWith<ResolutionScaler>(new[] { typeof(RectTransform) }, "scalesByRatio", scales, "isPortrait", true);
		scaler.transform.localScale = new Vector3(2, 2, 2);
		EngineDriver.Step();
		Assert.AreEqual(new Vector3(0.8f, 0.9f, 2), scaler.transform.localScale);
	}

	[Test]
	public void BackgroundLoaderShowsTheResourceForTheAspectRatio()
	{
		ResolutionManager.TargetCamera = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
		var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
		var texture = new Texture2D(1080, 1920);
		// Resources are looked up as the base path plus the current ratio's suffix, so only the
		// _16x9 entries are found here.
		EngineDriver.RegisterResource("Screens/Lobby_16x9", sprite);
		EngineDriver.RegisterResource("Screens/Shop_16x9", texture);
		var lobbyImage = new GameObject("Lobby").AddComponent<Image>();
		var shopImage = new GameObject("Shop").AddComponent<Image>();
		var lobby = Add<BackgroundImageLoader>("loadOnStart", true, "baseResourcesPath", "Screens/Lobby", "screenHolder", lobbyImage);
		var shop = Add<BackgroundImageLoader>("isTexture", true, "unloadOnDisable", true, "baseResourcesPath", "Screens/Shop", "screenHolder", shopImage);
		EngineDriver.Step();
		Assert.AreSame(sprite, lobbyImage.sprite);
		Assert.IsNull(shopImage.sprite);
		shop.Load();
		// A texture resource is wrapped into a sprite that covers the full 1080x1920 texture.
		Assert.AreEqual((texture, new Rect(0, 0, 1080, 1920)), (shopImage.sprite.texture, shopImage.sprite.rect));
		shop.gameObject.SetActive(false);
		Assert.IsNull(shopImage.sprite);
		// With unloadOnDisable, deactivation clears the shop sprite at once; the lobby sprite is
		// cleared by UnloadDelayed after two 0.25 s frames, and an unregistered path yields null.
		lobby.UnloadDelayed(0.5f);
		EngineDriver.RunFrames(2, 0.25f);
		Assert.IsNull(lobbyImage.sprite);
		Assert.IsNull(SpriteUtilities.CreateSpriteFromResources("Screens/Shop_4x3"));
	}

	[Test]
	public void OrientationHelpersSwapElementsAndLayoutsWhenTheScreenTurns()
	{
		var portrait = new GameObject("Portrait");
		var landscape = new GameObject("Landscape");
		var toggler = Add<UIElementOrientationToggler>();
		toggler.elementCouples = new[] { new UIElementOrientationToggler.UIElementCouple { portraitElement = portrait, landscapeElement = landscape } };
		var keeper = AddWith<RectTransformOrientationStateKeeper>(new[] { typeof(RectTransform) });
		var rect = (RectTransform)keeper.transform;
		rect.anchoredPosition = new Vector2(200, 0);
		rect.sizeDelta = new Vector2(100, 300);
		rect.pivot = Vector2.zero;
		// Saves the two layouts through private methods: landscape first, then portrait. The first
		// step on the portrait screen shows the portrait element.
		Call(keeper, "SaveLandscapeParameters");
		rect.anchoredPosition = new Vector2(0, 100);
		rect.sizeDelta = new Vector2(300, 100);
		rect.pivot = new Vector2(0.5f, 0.5f);
		Call(keeper, "SavePortraitParameters");
		EngineDriver.Step();
		Assert.AreEqual((true, false), (portrait.activeSelf, landscape.activeSelf));
		object Shown() => (portrait.activeSelf, landscape.activeSelf, rect.anchoredPosition, rect.sizeDelta);
		Screen.SetResolution(1920, 1080, true);
		EngineDriver.Step();
		Assert.AreEqual((false, true, new Vector2(200, 0), new Vector2(100, 300)), Shown());
		Screen.SetResolution(1000, 1000, true);
		EngineDriver.Step();
		Assert.AreEqual(DisplayOrientation.DisplayOrientations.Square, DisplayOrientation.CurrentDisplayOrientation);
		// A square screen changes neither element nor rect, so the last landscape state stays.
		Assert.AreEqual((false, true, new Vector2(200, 0), new Vector2(100, 300)), Shown(), "a square screen keeps the last");
		Screen.SetResolution(1080, 1920, true);
		EngineDriver.Step();
		Assert.AreEqual((true, false, new Vector2(0, 100), new Vector2(300, 100)), Shown());
	}

	[Test]
	public void IPhoneXResNudgesDownOnlyOnTallIPhoneScreens()
	{
		float NudgedY(string model, int width, int height)
		{
			EngineDriver.SetDevice(RuntimePlatform.IPhonePlayer, DeviceType.Handheld, model, 3072);
			Screen.SetResolution(width, height, true);
			var rect = new GameObject("Header", typeof(RectTransform)).GetComponent<RectTransform>();
			Add<iPhoneXRes>("rect", rect, "nudgeDownBy", 40f);
			EngineDriver.Step();
			return rect.anchoredPosition.y;
		}
		// Only the first model string is nudged, and only on the 1125x2436 and 1000x2000 screens;
		// 1080x1920 and the other model's 2:1 screen stay at 0.
		Assert.AreEqual(new[] { -40f, -40f, 0f, 0f }, new[] { NudgedY("iPhone10,3", 1125, 2436), NudgedY("iPhone10,3", 1000, 2000),
			NudgedY("iPhone10,3", 1080, 1920), NudgedY("iPad8,1", 1000, 2000) });
	}

	[Test]
	public void DeviceManagerPicksQualityAndResolutionOnceFromScreenAndMemory()
	{
		// The static hasRun flag is cleared before each pick, because a DeviceManager added later
		// in the same run changes nothing.
		var hasRun = typeof(DeviceManager).GetField("hasRun", BindingFlags.Static | BindingFlags.NonPublic);
		(int, int) Pick(int width, int height, int memory)
		{
			hasRun.SetValue(null, false);
			EngineDriver.SetDevice(RuntimePlatform.Android, DeviceType.Handheld, "Phone", memory);
			EngineDriver.SetScreen(width, height);
			QualitySettings.SetQualityLevel(0);
			Add<DeviceManager>();
			return (QualitySettings.GetQualityLevel(), Screen.width);
		}
		// Screen and memory decide both values: a 1440-wide screen with 2500 keeps full width at
		// quality 5, while a 1080-wide one with 1500 drops to half, 540, at quality 4.
		Assert.AreEqual((5, 1440), Pick(1440, 2960, 2500));
		Assert.AreEqual((4, 540), Pick(1080, 1920, 1500));
		// SetHalfRes halves the display width, 1080, not the current 540, and SetFullRes returns
		// to 1080.
		ResolutionManager.SetHalfRes();
		Assert.AreEqual(540, Screen.width, "half of the display, not of the half");
		ResolutionManager.SetFullRes();
		Assert.AreEqual(1080, Screen.width);
		// The smallest device gets quality 1, a 360 width and a 30 fps target.
		Assert.AreEqual((1, 360), Pick(720, 1280, 1024));
		Assert.AreEqual(30, Application.targetFrameRate);
		Add<DeviceManager>();
		Assert.AreEqual(360, Screen.width, "once a run");
	}

	[Test]
	public void AudioUnmuteRestoresTheSavedLevels()
	{
		var mixer = new AudioMixer();
		Slider Slider()
		{
			var s = new GameObject("Slider").AddComponent<Slider>();
			s.minValue = -80f;
			s.maxValue = 0f;
			return s;
		}
		float Level(string name) => mixer.GetFloat(name, out var v) ? v : float.NaN;
		// A saved music level of -20 is read at startup; both music parameters get it.
		PlayerPrefs.SetFloat("musicVol", -20f);
		var audio = Add<AudioManager>();
		audio.masterMixer = mixer;
		audio.music = Slider();
		audio.sfx = Slider();
		EngineDriver.Step();
		audio.SetGameEffectsVolume(-10f);
		audio.MuteEverything();
		Assert.AreEqual((-80f, -80f, -80f), (Level("musicVol"), Level("matchMusicVol"), Level("gameEffectsVol")));
		// Unpausing restores the saved levels after the mute: -20 for both music parameters and
		// -10 for effects.
		EngineDriver.SendApplicationMessage("OnApplicationPause", false);
		Assert.AreEqual((-20f, -20f, -10f), (Level("musicVol"), Level("matchMusicVol"), Level("gameEffectsVol")));
	}

	[Test]
	public void LogPrintsWhileDebugsAreOnOrWhenForced()
	{
		var console = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		try
		{
			Log.Message("hello");
			Log.Dump(new { X = 3, Y = "up" });
			Log.printDebugs = false;
			Log.Message("quiet");
			Log.force = true;
			Log.Message("forced");
		}
		finally
		{
			Console.SetOut(console);
			Log.printDebugs = true;
			Log.force = false;
		}
		// Dump writes each property on its own line followed by an empty line; "quiet" is dropped
		// while printDebugs is off, force prints anyway, and the final "" comes from the trailing
		// newline.
		Assert.AreEqual(new[] { "hello", "X = 3", "Y = up", "", "forced", "" }, output.ToString().Split(Environment.NewLine));
	}

	[Test]
	public void BitsRoundTripThroughBytesAndBase64PaddedToWholeBytes()
	{
		var bits = new List<bool> { true, false, true, false, false, false, false, false, true, true };
		var bytes = bits.BitListToByteList();
		// Bits are packed least significant first: true, false, true gives 1 + 4 = 5, and the
		// ninth and tenth bits give 1 + 2 = 3.
		Assert.AreEqual(new byte[] { 5, 3 }, bytes);
		var text = bytes.ByteListToBase64();
		Assert.AreEqual("BQM=", text);
		// Decoding back yields sixteen bits, the ten originals plus six false, because encoding
		// pads to whole bytes; exactly eight bits make one byte and no empty extra.
		Assert.AreEqual(bits.Concat(new bool[6]), text.Base64ToByteList().ByteListToBitList());
		Assert.AreEqual(1, bits.Take(8).ToList().BitListToByteList().Count);
	}
}
