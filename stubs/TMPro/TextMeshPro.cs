// Stand-in for TextMesh Pro's UI text and input field: TMP_Text, TextMeshProUGUI and TMP_InputField (text, onEndEdit).
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : Graphic
	{
		public string text { get; set; } = "";
	}

	public class TextMeshProUGUI : TMP_Text { }

	public class TMP_InputField : Selectable
	{
		[Serializable] public class SubmitEvent : UnityEvent<string> { }

		public string text { get; set; } = "";
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
	}
}
