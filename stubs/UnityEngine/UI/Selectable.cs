// Stand-in for Unity's UI controls: Selectable (interactable), Button (onClick on a click),
// Toggle (isOn with onValueChanged) and Slider (value clamped to its range, onValueChanged).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public Image image { get; set; }

		protected override void Awake()
		{
			if (image == null) image = GetComponent<Image>();
		}

	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		/// <summary>
		/// The pointer event is ignored in this stub, so a click with any button invokes onClick;
		/// Unity's Button returns early unless the left button was used.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !interactable) return;
			onClick.Invoke();
		}
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		bool on;
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		public bool isOn
		{
			get => on;
			set
			{
				if (on == value) return;
				on = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		float min, max = 1f, current;
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		public float minValue { get => min; set { min = value; Set(current); } }
		public float maxValue { get => max; set { max = value; Set(current); } }
		public float value { get => current; set => Set(value); }

		void Set(float v)
		{
			v = Mathf.Clamp(v, min, max);
			if (v == current) return;
			current = v;
			onValueChanged.Invoke(v);
		}
	}
}
