using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rhino.InputHandling.Gesturing {
	/// <summary>
	/// This is a class to handle recieving gestures and relaying them to the correct state depending on what is current. There's no way to use this class directly, except inheriting
	/// from this class to create a gesture tracker. The gesture tracker itself is a MonoBehaviour, so must be attached to a gameobject to be used.
	/// </summary>
	/// <typeparam name="TEnum">The enum used for the states. This can be any enum.</typeparam>
	public abstract class GestureTracker<TEnum> : MonoBehaviour where TEnum : struct, IConvertible {
		#region Inspector

		[SerializeField]
		private bool onlyAllowWithinRectransform;

		/// <summary>
		/// The tap gesture associated with this.
		/// </summary>
		[SerializeField]
		private TapGesture tap;

		/// <summary>
		/// The drag gesture tracker associated with this.
		/// </summary>
		[SerializeField]
		private DragGesture drag;

		#endregion
		#region Private Properties
		/// <summary>
		/// A record of the current state, only settable via SetCurrentState
		/// </summary>
		private TEnum currentState;
		private Camera uiCamera;
		/// <summary>
		/// A collection of states and whether they are active or not. Cannot recieve actionsfrom inactive states.
		/// </summary>
		private Dictionary<TEnum, bool> activeStates;

		/// <summary>
		/// The collection of methods to call when The Gesture TapRecieve is invoked for each state.
		/// </summary>
		private Dictionary<TEnum, Action<Vector2, int>> tapReceivedActions;

		/// <summary>
		/// The collection of methods to call when the DragGesture DragStarted method is invoked for each state.
		/// </summary>
		private Dictionary<TEnum, Action<DragGestureArgs>> dragStartedActions;

		/// <summary>
		/// The collection of methods to call when the DrandGesture DragEnded method is invoked for each state.
		/// </summary>
		private Dictionary<TEnum, Action<Vector2>> dragEndedActions;
		private Dictionary<TEnum, RectTransform[]> recttransforms;
		#endregion

		/// <summary>
		/// A record of the current state, only settable via SetCurrentState
		/// </summary>
		public TEnum CurrentState {
			get { return currentState; }
		}

		#region Public Methods

		/// <summary>
		/// tap and drag must be assigned before Awake, which subscribes to them. The dictionaries
		/// only exist after Awake, so any Add method called earlier throws.
		/// </summary>
		void Awake() {
			tapReceivedActions = new Dictionary<TEnum, Action<Vector2, int>>();
			dragStartedActions = new Dictionary<TEnum, Action<DragGestureArgs>>();
			dragEndedActions = new Dictionary<TEnum, Action<Vector2>>();
			recttransforms = new Dictionary<TEnum, RectTransform[]>();
			activeStates = new Dictionary<TEnum, bool>();

			tap.TapReceived += OnTapReceived;
			drag.DragStarted += OnDragStarted;
			drag.DragEnded += OnDragEnded;
		}

		void OnDestroy() {
			tap.TapReceived -= OnTapReceived;
			drag.DragStarted -= OnDragStarted;
			drag.DragEnded -= OnDragEnded;
		}

		public void EnableAll() {
			// Keys are copied first because assigning through the indexer while enumerating the
			// dictionary invalidates the enumerator. Only states that are already registered
			// change.
			foreach (var state in activeStates.Keys.ToList()) {
				activeStates[state] = true;
			}
		}

		public void DisableAll() {
			foreach (var state in activeStates.Keys.ToList()) {
				activeStates[state] = false;
			}
		}

		/// <summary>
		/// Turns the gesture components on or off, which starts or stops their per-frame input. The
		/// per-state flags are not touched.
		/// </summary>
		public void ToggleGestureTracking(bool toggleOn) {
			tap.enabled = toggleOn;
			drag.enabled = toggleOn;
		}

		public void EnableState(TEnum state) {
			// Adds the state as a key if it is missing, so dispatch for it will not throw even
			// when no action is registered.
			activeStates[state] = true;
		}

		public void DisableState(TEnum state) {
			activeStates[state] = false;
		}

		public class DragEndedActionRegisterInfo {
			public TEnum state;
			public Action action;

			public DragEndedActionRegisterInfo(TEnum s, Action a) {
				state = s;
				action = a;
			}
		}

		public void AddUICamera(Camera cam) {
			uiCamera = cam;
		}

		public void AddTapReceived(TEnum state, Action<Vector2, int> action) {
			if (tapReceivedActions.ContainsKey(state)) {
				// Combine appends, so a handler added twice is called twice per tap.
				tapReceivedActions[state] = (Action<Vector2, int>)Delegate.Combine(tapReceivedActions[state], action);
			} else {
				tapReceivedActions.Add(state, action);
				// A new state starts enabled. A state that was already registered and then
				// disabled is not re-enabled here.
				RegisterNewState(state);
			}
		}

		public void AddDragStarted(TEnum state, Action<DragGestureArgs> action) {
			if (dragStartedActions.ContainsKey(state)) {
				dragStartedActions[state] = (Action<DragGestureArgs>)Delegate.Combine(dragStartedActions[state], action);
			} else {
				dragStartedActions.Add(state, action);
				RegisterNewState(state);
			}
		}

		public void AddRectransforms(TEnum state, RectTransform[] transforms) {
			if (!recttransforms.ContainsKey(state)) {
				// The caller's array is stored as is, so later changes to that array show up here.
				recttransforms.Add(state, transforms);
				RegisterNewState(state);
			} else {
				var rectList = new List<RectTransform>();
				var items = recttransforms[state];
				rectList.AddRange(items);
				// Existing entries keep their order, and incoming rects that are already present
				// are skipped.
				var addNew = transforms.Where(r => !rectList.Contains(r));
				rectList.AddRange(addNew);
				recttransforms[state] = rectList.ToArray();
			}
		}

		public void AddDragEnded(TEnum state, Action<Vector2> action) {
			if (dragEndedActions.ContainsKey(state)) {
				dragEndedActions[state] = (Action<Vector2>)Delegate.Combine(dragEndedActions[state], action);
			} else {
				dragEndedActions.Add(state, action);
				RegisterNewState(state);
			}
		}

		public void RemoveTapReceived(TEnum state, Action<Vector2, int> action) {
			if (tapReceivedActions.ContainsKey(state)) {
				// Removing the last handler leaves null under the key. The state stays registered,
				// and dispatch checks for null.
				tapReceivedActions[state] = (Action<Vector2, int>)Delegate.Remove(tapReceivedActions[state], action);
			}
		}

		public void SetCurrentState(TEnum state) {
			// This does not register the state. A gesture that arrives while the state has no
			// activeStates entry is ignored, as for a disabled state.
			this.currentState = state;
		}

		/// <summary>
		/// Checks only the current state's rects and skips destroyed or inactive ones. A null
		/// uiCamera treats the canvas as a screen-space overlay.
		/// </summary>
		public bool IsInRectranform(Vector2 pos) {
			if (recttransforms.ContainsKey(currentState)) {
				return
					recttransforms[currentState]
						.Any(
							t =>
								t != null &&
								t.gameObject.activeInHierarchy &&
								RectTransformUtility.RectangleContainsScreenPoint(t, pos, uiCamera)
						)
				;
			}

			return false;
		}


		#endregion
		#region Private

		private void OnDragStarted(DragGestureArgs args) {
			if (!activeStates.ContainsKey(currentState) || !activeStates[currentState]) { return; }

			// With the flag set, a drag that starts outside the current state's rects is dropped.
			if (onlyAllowWithinRectransform && !IsInRectranform(args.startPosition)) {
				return;
			}
			if (dragStartedActions.ContainsKey(currentState) && dragStartedActions[currentState] != null) {
				dragStartedActions[currentState].Invoke(args);
			}
		}
		private void OnDragEnded(Vector2 endPos) {
			// There is no rect check here, so a drag end reaches handlers even when its start was
			// filtered out.
			if (!activeStates.ContainsKey(currentState) || !activeStates[currentState]) { return; }
			if (dragEndedActions.ContainsKey(currentState) && dragEndedActions[currentState] != null) {
				dragEndedActions[currentState].Invoke(endPos);
			}
		}
		private void OnTapReceived(Vector2 pos, int fingerID) {
			if (!activeStates.ContainsKey(currentState) || !activeStates[currentState]) { return; }

			// With the flag set, a tap outside the current state's rects is dropped.
			if (onlyAllowWithinRectransform && !IsInRectranform(pos)) {
				return;
			}
			if (tapReceivedActions.ContainsKey(currentState) && tapReceivedActions[currentState] != null) {
				tapReceivedActions[currentState].Invoke(pos, fingerID);
			}
		}

		/// <summary>
		/// Registers a new state and sets its value to on if it doesn't already exist. Nothing happens if the state
		/// already exists.
		/// </summary>
		/// <param name="state"></param>
		private void RegisterNewState(TEnum state) {
			if (!activeStates.ContainsKey(state)) {
				activeStates.Add(state, true);
			}
		}

		#endregion
	}
}
