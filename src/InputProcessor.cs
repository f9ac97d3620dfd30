/*
 * Turns first- and second-finger press and release events from a TouchTrack into tap and hold
 * events, and relays an on-screen joystick's movement. A press records its time and position.
 * Update promotes a press to a hold once MaxTapTime seconds have passed. The release then raises
 * either a hold-released or a tap event and clears both flags. Finger one's position stream is
 * forwarded only while it is held, and hiding the joystick counts as releasing finger two.
 */
using Rhino.InputHandling;
using CALDEZO;
using UnityEngine;
using UnityEngine.UI;

public class InputProcessor : MonoBehaviour
{
	[SerializeField]
	private Text output;

	[SerializeField]
	private TouchTrack touchTracker;

	[SerializeField]
	private OnscreenJoyStick joyStick;

	/// <summary>
	/// Seconds a press must last to become a hold; with 0.3, a press at t=1.0 becomes a hold at
	/// 1.3, and a release at 1.2 is a tap.
	/// </summary>
	[SerializeField]
	private float MaxTapTime;

	private float fingerOneTapStart;

	private bool fingerOnePressed;

	private bool fingerOneHold;

	private float fingerTwoTapStart;

	private bool fingerTwoPressed;

	private bool fingerTwoHold;

	private Vector2 fingerOneTapPosition;

	private Vector2 fingerTwoTapPosition;

	public event System.Action<Vector2> FingerOneHoldStarted;

	public event System.Action FingerOneHoldReleased;

	public event System.Action<Vector2> FingerOneTapped;

	public event System.Action<Vector2> FirstTouchPosition;

	public event System.Action<Vector2> FingerTwoHoldStarted;

	public event System.Action FingerTwoHoldReleased;

	public event System.Action<Vector2> FingerTwoTapped;

	public event System.Action<Vector2, float> OnJoyStick;

	public event System.Action OnJoyStickHidden;

	private void Awake()
	{
		touchTracker.SecondTouchPressed += OnSecondTouchPressed;

		touchTracker.SecondTouchReleased += OnSecondTouchRelease;

		touchTracker.FirstTouchPressed += OnFirstFingerTouch;

		// Position updates reach subscribers only after the hold has started, not while the press
		// could still be a tap.
		touchTracker.FingerOnePosition += p =>
		{
			if (fingerOneHold && FirstTouchPosition != null)
			{
				FirstTouchPosition(p);
			}
		};

		touchTracker.FirstTouchReleased += OnFirstTouchReleased;

		joyStick.JoyStickMoved += (v, m) =>
		{
			if (OnJoyStick != null)
			{
				OnJoyStick(v, m);
			}
		};

		joyStick.OnJoyStickHidden += () =>
		{
			// Ends any finger-two tap or hold before listeners learn that the joystick is gone.
			OnSecondTouchRelease();

			if (OnJoyStickHidden != null)
			{
				OnJoyStickHidden();
			}
		};
	}

	private void Update()
	{
		// The !fingerOneHold check makes the hold start fire once per press rather than every
		// frame.
		if (fingerOnePressed && !fingerOneHold && HoldTimePassed(fingerOneTapStart))
		{
			fingerOneHold = true;
			
			SetOutput("Hold started. Finger 1");
			if (FingerOneHoldStarted != null)
			{
				FingerOneHoldStarted(fingerOneTapPosition);
			}
		}
		
		if (fingerTwoPressed && !fingerTwoHold && HoldTimePassed(fingerTwoTapStart))
		{
			fingerTwoHold = true;
			SetOutput("Hold Started! Finger 2");
			if (FingerTwoHoldStarted != null)
			{
				FingerTwoHoldStarted(fingerTwoTapPosition);
			}
		}
	}

	public void DisableUI()
	{
		joyStick.gameObject.WithActiveFlag(false);
	}

	private void OnFirstTouchReleased()
	{
		if (fingerOneHold)
		{
			SetOutput("Hold Released Finger 1");
			if (FingerOneHoldReleased != null)
			{
				FingerOneHoldReleased();
			}
		}
		else if (fingerOnePressed)
		{
			SetOutput("Tap Released Finger 1");
			if (FingerOneTapped != null)
			{
				FingerOneTapped(fingerOneTapPosition);
			}
		}
		
		// Clearing both flags lets the next press start fresh; a release with no recorded press
		// raises nothing.
		fingerOnePressed = false;
		fingerOneHold = false;
	}

	private void OnFirstFingerTouch(Vector3 position)
	{
		fingerOneTapStart = Time.time;
		fingerOnePressed = true;
		fingerOneTapPosition = position;
		SetOutput("Touched Finger 1");
	}

	private void OnSecondTouchPressed(Vector3 position)
	{
		fingerTwoTapStart = Time.time;
		fingerTwoPressed = true;
		fingerTwoTapPosition = position;
		SetOutput("Touched Finger 2");
	}

	private bool HoldTimePassed(float tapStart)
	{
		// The comparison is inclusive, so a press lasting exactly MaxTapTime counts as a hold.
		return Time.time >= tapStart + MaxTapTime;
	}

	private void SetOutput(string message)
	{
		if (output != null)
		{
			output.text = message;
		}
	}

	private void OnSecondTouchRelease()
	{
		if (fingerTwoHold)
		{
			SetOutput("Hold Released Finger 2");
			if (FingerTwoHoldReleased != null)
			{
				FingerTwoHoldReleased();
			}
		}
		else if (fingerTwoPressed)
		{
			SetOutput("Tap Released Finger 2");
			if (FingerTwoTapped != null)
			{
				FingerTwoTapped(fingerTwoTapPosition);
			}
		}
		
		fingerTwoPressed = false;
		fingerTwoHold = false;
	}
}
