// The start program's side of the engine: where the game's data lives, the commands, and `show`.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Host
{
	public const string FIRST_SCENE = "Boot";

	// Points the engine at the game's Assets folder, registers scenes and prefabs, loads the first scene
	public static void Start()
	{
		Application.dataPath = FindAssets();
		Scenes.Register();
		UnityEngine.Engine.LoadLevelNow(FIRST_SCENE);
		Frame();
	}

	static string FindAssets()
	{
		for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
		{
			string path = Path.Combine(dir.FullName, "src", "Assets");
			if (Directory.Exists(Path.Combine(path, "Resources"))) return path;
		}
		throw new DirectoryNotFoundException("src/Assets not found above " + AppContext.BaseDirectory);
	}

	// Runs one command; returns what it prints (Debug.Log lines print as they come)
	public static string Run(string line)
	{
		string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		string arg = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : "";
		switch (words[0].ToLowerInvariant())
		{
			case "load":
				if (!UnityEngine.Engine.HasScene(arg)) return "Unknown scene: " + arg + "\n";
				UnityEngine.Engine.LoadLevelNow(arg);
				Frame();
				return "";
			case "click":
				return Click(arg);
			case "tap":
			case "press":
			case "release":
				return Pointer(words);
			case "key":
				if (arg.Length == 0) return "Usage: key NAME\n";
				Input.SetKey(arg, true);
				Frame();
				Input.SetKey(arg, false);
				Frame();
				return "";
			case "wait":
				float fSeconds;
				if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out fSeconds)) return "Usage: wait SECONDS\n";
				for (float t = 0f; t < fSeconds - 1e-4f && !UnityEngine.Engine.QuitRequested; t += UnityEngine.Engine.FRAME_TIME) Frame();
				return "";
			case "show":
				return Show();
			default:
				return "Unknown command: " + words[0] + " (load, click, tap, press, release, key, wait, show)\n";
		}
	}

	static string Click(string name)
	{
		AutoSpriteControlBase control = AutoSpriteControlBase.FindActive(name);
		if (control == null)
			control = Array.Find(AutoSpriteControlBase.FindAllActive(), c => c.spriteText != null && c.spriteText.Text == name && c.gameObject.activeInHierarchy);
		if (control != null)
		{
			if (!control.Press()) return name + " is disabled\n";
		}
		else if (!GUI.Press(name))
		{
			return "No active button " + name + "\n";
		}
		Frame();
		return "";
	}

	// Runs a frame; when it loaded a scene, runs that scene's first frame too, as the screen shows it
	static void Frame()
	{
		int nLoads = UnityEngine.Engine.LevelLoads;
		UnityEngine.Engine.Step(UnityEngine.Engine.FRAME_TIME);
		if (UnityEngine.Engine.LevelLoads != nLoads) UnityEngine.Engine.Step(UnityEngine.Engine.FRAME_TIME);
	}

	static string Pointer(string[] words)
	{
		float x = 0f, y = 0f;
		bool bHasPoint = words.Length >= 3
			&& float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
			&& float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
		string cmd = words[0].ToLowerInvariant();
		if (!bHasPoint && cmd != "release") return "Usage: " + cmd + " X Y\n";
		Vector2 point = bHasPoint ? new Vector2(x, y) : (Vector2)Input.mousePosition;
		if (cmd != "release")
		{
			Input.SetMouse(point, 0, true);
			s_HeldButton = ButtonAt(point);
			if (s_HeldButton != null) s_HeldButton.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
			Frame();
		}
		if (cmd != "press")
		{
			Input.SetMouse(point, 0, false);
			UIButton held = s_HeldButton;
			s_HeldButton = null;
			if (held != null && held.controlState == UIButton.CONTROL_STATE.ACTIVE) held.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			// Released over the button it went down on: the button is pressed (a tap)
			if (held != null && held == ButtonAt(point)) held.Press();
			Frame();
		}
		return "";
	}

	// The button that the mouse holds down: ACTIVE until the mouse comes up, as the GUI kit kept it
	static UIButton s_HeldButton;

	// Where a world position shows on the screen (the point a tap uses): the camera looks at the screen's centre
	public static Vector2 ScreenPoint(Vector3 world)
	{
		Camera cam = Camera.main;
		Vector3 eye = cam != null ? cam.transform.position : Vector3.zero;
		return new Vector2(world.x - eye.x + Screen.width / 2f, world.y - eye.y + Screen.height / 2f);
	}

	// The front enabled button of an active object under a screen point (the nearest to the camera, the last made on a tie)
	static UIButton ButtonAt(Vector2 point)
	{
		Vector2 world = point - ScreenPoint(Vector3.zero);
		UIButton front = null;
		foreach (AutoSpriteControlBase control in AutoSpriteControlBase.FindAllActive())
		{
			UIButton button = control as UIButton;
			if (button == null || !button.controlIsEnabled || !button.gameObject.activeInHierarchy) continue;
			Vector3 pos = button.transform.position, tl = button.TopLeft, br = button.BottomRight;
			bool bUnder = world.x >= pos.x + tl.x && world.x <= pos.x + br.x && world.y <= pos.y + tl.y && world.y >= pos.y + br.y;
			if (bUnder && (front == null || pos.z <= front.transform.position.z)) front = button;
		}
		return front;
	}

	// The screen: the scene, then each active object that shows something, with its text, animation and position
	public static string Show()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("Scene: ").Append(Application.loadedLevelName)
			.Append(" (screen ").Append(Screen.width).Append('x').Append(Screen.height).Append(Screen.fullScreen ? ", full screen)" : ", windowed)").Append('\n');
		foreach (GameObject go in UnityEngine.Engine.SceneObjects())
		{
			if (go.transform.parent == null) ShowObject(go, 1, sb);
		}
		Func<string> part;
		if (Application.loadedLevelName != null && Scenes.ShowParts.TryGetValue(Application.loadedLevelName, out part)) sb.Append(part());
		foreach (string gui in GUI.LastFrame) sb.Append("  GUI ").Append(Regex.Replace(gui.Trim(), @"\s*\n\s*", " / ")).Append('\n');
		return sb.ToString();
	}

	static void ShowObject(GameObject go, int depth, StringBuilder sb)
	{
		if (!go.activeInHierarchy) return;
		string desc = Describe(go);
		if (desc != null)
		{
			Vector3 pos = ScreenPoint(go.transform.position);
			sb.Append(' ', depth * 2).Append(go.name).Append(desc)
				.Append(string.Format(CultureInfo.InvariantCulture, " at ({0:0}, {1:0})", pos.x, pos.y)).Append('\n');
			depth++;
		}
		foreach (Transform child in go.transform) ShowObject(child.gameObject, depth, sb);
	}

	static string Describe(GameObject go)
	{
		StringBuilder sb = new StringBuilder();
		Transform parent = go.transform.parent;
		AutoSpriteControlBase owner = parent != null ? parent.GetComponent<AutoSpriteControlBase>() : null;
		if (owner != null && owner.spriteText != null && owner.spriteText.gameObject == go) return null;
		Renderer screen = go.GetComponent<Renderer>();
		MovieTexture movie = screen != null && screen.material != null ? screen.material.mainTexture as MovieTexture : null;
		if (movie != null) sb.Append(movie.isPlaying ? " [movie playing]" : " [movie stopped]");
		AutoSpriteControlBase control = go.GetComponent<AutoSpriteControlBase>();
		UISlider slider = control as UISlider;
		if (slider != null) sb.Append(string.Format(CultureInfo.InvariantCulture, " [slider {0:0.00}]", slider.Value));
		else if (control != null) sb.Append(control.controlIsEnabled ? " [button]" : " [button, disabled]");
		UIStateToggleBtn toggle = control as UIStateToggleBtn;
		if (toggle != null) sb.Append(" state ").Append(toggle.StateNum);
		SpriteText text = go.GetComponent<SpriteText>();
		if (text == null && control != null && control.spriteText != null) text = control.spriteText;
		if (text != null && !string.IsNullOrEmpty(text.Text))
		{
			string shown = Regex.Replace(text.Text, @"RGBA\([^)]*\)", "").Trim().Replace("\n", " / ");
			sb.Append(" \"").Append(shown.Length > 120 ? shown.Substring(0, 117) + "..." : shown).Append('"');
		}
		SpriteBase sprite = go.GetComponent<SpriteBase>();
		if (sprite != null && sprite.GetCurAnim() != null && !string.IsNullOrEmpty(sprite.GetCurAnim().name))
			sb.Append(" anim ").Append(sprite.GetCurAnim().name).Append(sprite.IsAnimating() ? " (playing)" : "");
		if (sprite != null && sprite.IsHidden()) sb.Append(" hidden");
		if (sb.Length == 0 && go.GetComponent<SpriteRoot>() == null) return null;
		return sb.ToString();
	}
}
