// The start: plays the engine host's part. It registers the scenes (built in code, see Scenes.cs), loads the boot
// scene, runs frames, and reads player actions from standard input, one a line (see README.md).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
	public static int Main(string[] args)
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		var prefs = args.SkipWhile(a => a != "--prefs").Skip(1).FirstOrDefault() ?? "player-prefs.txt";
		Scenes.Start(prefs);
		EngineDriver.RunSeconds(0.5f);
		string line;
		while (!EngineDriver.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			try { Act(line); }
			catch (Exception e) { Console.WriteLine("! " + e.Message); }
			EngineDriver.RunFrames(2);
		}
		Application.Quit();
		return 0;
	}

	static void Act(string line)
	{
		var parts = line.Split(' ', 2);
		var arg = parts.Length > 1 ? parts[1].Trim() : "";
		switch (parts[0].ToLowerInvariant())
		{
			case "click": Actions.Click(arg); break;
			case "toggle": Actions.Toggle(arg); break;
			case "type": Actions.Type(arg); break;
			case "escape": Actions.Press(KeyCode.Escape); break;
			case "stick": Actions.Stick(arg); break;
			case "drag": Actions.Drag(arg); break;
			case "slide": Actions.Slide(arg); break;
			case "wait": EngineDriver.RunSeconds(float.Parse(arg, CultureInfo.InvariantCulture)); break;
			case "show": Actions.Show(); break;
			case "quit": Application.Quit(); break;
			default: Console.WriteLine("! unknown action: " + parts[0]); break;
		}
	}
}
