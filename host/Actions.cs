// The player's actions as the engine's input system would deliver them: clicks, toggles, typing, keys, and a
// print of what the visible screen shows.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Actions
{
	static T Find<T>(string name) where T : Component
		=> UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name)
			?? throw new InvalidOperationException($"no visible {typeof(T).Name} named '{name}'");

	public static void Click(string name)
	{
		var button = Find<Button>(name);
		button.OnPointerClick(new PointerEventData(EventSystem.current));
	}

	public static void Toggle(string arg)
	{
		var parts = arg.Split(' ');
		var toggle = Find<Toggle>(parts[0]);
		if (!toggle.interactable) { Console.WriteLine($"! {parts[0]} is not interactable"); return; }
		toggle.isOn = parts.Length > 1 ? parts[1] == "on" : !toggle.isOn;
	}

	public static void Type(string arg)
	{
		var parts = arg.Split(' ', 2);
		var text = parts.Length > 1 ? parts[1] : "";
		var tmp = Find<TMP_InputField>(parts[0]);
		tmp.text = text;
		tmp.onEndEdit.Invoke(text);
	}

	public static void Press(KeyCode key)
	{
		EngineDriver.SetKey(key, true);
		EngineDriver.Step();
		EngineDriver.SetKey(key, false);
	}

	/// Moves the visible slider NAME to VALUE, as dragging its handle does.
	public static void Slide(string arg)
	{
		var parts = arg.Split(' ');
		var slider = Find<Slider>(parts[0]);
		if (slider.interactable) slider.value = float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
	}

	/// The scene's drag triggers (an EventTrigger's Drag and EndDrag entries), by the object dragged.
	public static readonly Dictionary<GameObject, (UnityEvent drag, UnityEvent end)> DragTriggers = new Dictionary<GameObject, (UnityEvent, UnityEvent)>();

	/// Drags the pointer across the visible object NAME by DX pixels over a few frames, then lets go.
	public static void Drag(string arg)
	{
		var parts = arg.Split(' ');
		var trigger = DragTriggers.FirstOrDefault(t => t.Key != null && t.Key.activeInHierarchy && t.Key.name == parts[0]).Value;
		if (trigger.drag == null) throw new InvalidOperationException($"nothing visible to drag named '{parts[0]}'");
		var dx = float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
		for (var i = 0; i <= 4; i++)
		{
			EngineDriver.SetMousePosition(new Vector3(500 + dx * i / 4, 500));
			trigger.drag.Invoke();
			EngineDriver.Step();
		}
		trigger.end.Invoke();
	}

	/// Holds a gamepad's stick at "X Y" (each -1 to 1); "0 0" lets it go.
	public static void Stick(string arg)
	{
		var xy = arg.Split(' ').Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
		EngineDriver.SetJoystickNames("Gamepad");
		EngineDriver.SetAxis("Horizontal", xy[0]);
		EngineDriver.SetAxis("Vertical", xy[1]);
	}

	/// Prints the names and texts of the active UI objects, in hierarchy order, under the root objects that hold them.
	public static void Show()
	{
		if (Camera.main != null) Console.WriteLine($"[Camera] {Camera.main.name} at {Camera.main.transform.position}");
		foreach (var root in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects())
		{
			var lines = new List<string>();
			foreach (Transform child in root.transform) Show(child, 1, lines);
			var line = Describe(root);
			if (line != null && (lines.Count > 0 || !line.StartsWith($"[{root.name}]"))) Console.WriteLine(line);
			lines.ForEach(Console.WriteLine);
		}
	}

	static void Show(Transform t, int depth, List<string> lines)
	{
		if (!t.gameObject.activeInHierarchy) return;
		var line = Describe(t.gameObject);
		if (line != null) lines.Add(new string(' ', depth * 2) + line);
		foreach (Transform child in t) Show(child, line != null ? depth + 1 : depth, lines);
	}

	static string Describe(GameObject go)
	{
		if (go.GetComponent<Button>() is Button b) return $"[Button] {go.name}{(b.interactable ? "" : " (disabled)")}{Label(go)}";
		if (go.GetComponent<Toggle>() is Toggle t) return $"[Toggle] {go.name}: {(t.isOn ? "on" : "off")}{(t.interactable ? "" : " (disabled)")}";
		if (go.GetComponent<Slider>() is Slider s) return $"[Slider] {go.name}: {s.value:0.##}";
		if (go.GetComponent<TMP_InputField>() is TMP_InputField tf) return $"[Field] {go.name}: \"{tf.text}\"";
		if (go.GetComponent<Text>() is Text text && text.enabled && !string.IsNullOrEmpty(text.text) && go.GetComponentInParent<Button>() == null) return $"[Text] {go.name}: {text.text}";
		if (go.GetComponent<TMP_Text>() is TMP_Text tmp && tmp.enabled && !string.IsNullOrEmpty(tmp.text) && go.GetComponentInParent<Button>() == null) return $"[Text] {go.name}: {tmp.text}";
		if (go.GetComponent<Image>() is Image image) return $"[Image] {go.name}{(string.IsNullOrEmpty(image.sprite?.name) ? "" : $" ({image.sprite.name})")}";
		if (go.transform.parent == null) return $"[{go.name}]";
		return null;
	}

	static string Label(GameObject go)
	{
		var text = go.GetComponentInChildren<Text>()?.text ?? go.GetComponentInChildren<TMP_Text>()?.text;
		return string.IsNullOrEmpty(text) ? "" : $" \"{text}\"";
	}
}
