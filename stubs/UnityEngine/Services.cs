// Stand-in for the Unity engine (UnityEngine): time, input, screen, preferences, log, application, resources.
// A plain replacement written for this project so the scripts run outside Unity; not Unity's code.
// Input is fed by the host (the start program or a test) through the Set/Press members.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		/// <summary>
		/// This follows game time, so it only moves when the frame loop advances. In Unity it is
		/// real elapsed time since start-up and keeps counting between frames and during pauses.
		/// </summary>
		public static float realtimeSinceStartup { get { return time; } }
		public static int frameCount { get; private set; }
		internal static void Advance(float dt)
		{
			deltaTime = dt;
			time += deltaTime;
			frameCount++;
		}
		internal static void Reset() { time = deltaTime = 0f; frameCount = 0; }
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
	}

	public static class Input
	{
		static HashSet<string> s_Held = new HashSet<string>(), s_Down = new HashSet<string>(), s_Up = new HashSet<string>();
		static Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static bool[] s_Mouse = new bool[3], s_MouseDown = new bool[3], s_MouseUp = new bool[3];
		static List<Touch> s_Touches = new List<Touch>();

		public static Vector3 mousePosition { get; private set; }

		// The host's side: a key or input button (a KeyCode name, or "Fire1", "Vertical"...) goes down or up
		public static void SetKey(string name, bool bDown)
		{
			if (bDown && s_Held.Add(name)) s_Down.Add(name);
			if (!bDown && s_Held.Remove(name)) s_Up.Add(name);
		}
		public static void SetAxis(string name, float value) { s_Axes[name] = value; }
		// A mouse button (and the touch it makes) at a screen point, y up from the bottom
		public static void SetMouse(Vector2 position, int button, bool bDown)
		{
			mousePosition = new Vector3(position.x, position.y, 0f);
			if (bDown && !s_Mouse[button]) s_MouseDown[button] = true;
			if (!bDown && s_Mouse[button]) s_MouseUp[button] = true;
			s_Mouse[button] = bDown;
			s_Touches.Clear();
			if (bDown || s_MouseUp[button])
			{
				Touch t = new Touch();
				t.position = position;
				t.phase = s_MouseDown[button] ? TouchPhase.Began : (bDown ? TouchPhase.Stationary : TouchPhase.Ended);
				s_Touches.Add(t);
			}
		}
		internal static void EndFrame()
		{
			s_Down.Clear();
			s_Up.Clear();
			for (int i = 0; i < 3; i++) s_MouseDown[i] = s_MouseUp[i] = false;
			for (int i = 0; i < s_Touches.Count; i++)
			{
				if (s_Touches[i].phase == TouchPhase.Ended) { s_Touches.RemoveAt(i--); continue; }
				Touch t = s_Touches[i];
				t.phase = TouchPhase.Stationary;
				s_Touches[i] = t;
			}
		}

		public static bool GetKey(KeyCode key) { return s_Held.Contains(key.ToString()); }
		public static bool GetButton(string name) { return s_Held.Contains(name); }
		public static bool GetButtonDown(string name) { return s_Down.Contains(name); }
		public static bool GetButtonUp(string name) { return s_Up.Contains(name); }
		/// <summary>
		/// An axis name the host never set gives 0, and Vertical reads the arrow keys as -1, 0 or 1
		/// at once. Unity throws for an axis it has no setup for and smooths keyboard axes over
		/// time.
		/// </summary>
		public static float GetAxis(string name)
		{
			float v;
			if (s_Axes.TryGetValue(name, out v)) return v;
			// The input manager's default axis for the arrow keys
			return name == "Vertical" ? (GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) ? 1f : 0f) : 0f;
		}
		public static float GetAxisRaw(string name) { return Mathf.Sign(GetAxis(name)) * (GetAxis(name) != 0f ? 1f : 0f); }
		public static bool GetMouseButton(int button) { return s_Mouse[button]; }
		public static bool GetMouseButtonDown(int button) { return s_MouseDown[button]; }
		public static bool GetMouseButtonUp(int button) { return s_MouseUp[button]; }
		public static int touchCount { get { return s_Touches.Count; } }
		public static Touch[] touches { get { return s_Touches.ToArray(); } }
	}

	public static class Screen
	{
		/// <summary>
		/// These are fixed values that stay put unless code assigns them. In Unity they are
		/// read-only and give the real window size.
		/// </summary>
		public static int width = 1024;
		public static int height = 768;
		public static bool showCursor = true;
		public static bool fullScreen = true;
	}

	// Kept between runs in a file of key=value lines
	public static class PlayerPrefs
	{
		public static string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Tallaria", "NorthVsSouth", "PlayerPrefs.txt");
		static Dictionary<string, string> s_Values;
		static string s_LoadedPath;

		static Dictionary<string, string> Values()
		{
			if (s_Values == null || s_LoadedPath != FilePath)
			{
				s_Values = new Dictionary<string, string>();
				s_LoadedPath = FilePath;
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int i = line.IndexOf('=');
						if (i > 0) s_Values[line.Substring(0, i)] = line.Substring(i + 1);
					}
			}
			return s_Values;
		}
		/// <summary>
		/// Every change rewrites the whole file at once. Unity keeps changes in memory until Save
		/// is called or the application quits.
		/// </summary>
		static void Set(string key, string value) { Values()[key] = value; Save(); }
		public static bool HasKey(string key) { return Values().ContainsKey(key); }
		public static int GetInt(string key, int defaultValue)
		{
			string v;
			int n;
			return Values().TryGetValue(key, out v) && int.TryParse(v, out n) ? n : defaultValue;
		}
		public static float GetFloat(string key, float defaultValue)
		{
			string v;
			float f;
			return Values().TryGetValue(key, out v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f) ? f : defaultValue;
		}
		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in Values()) sb.Append(pair.Key).Append('=').Append(pair.Value).Append('\n');
			File.WriteAllText(FilePath, sb.ToString());
		}
	}

	public static class Debug
	{
		// Where the log goes: the console, unless the host points it elsewhere
		public static TextWriter Output = Console.Out;
		public static void Log(object message) { Output.WriteLine(message); }
		public static void Log(object message, Object context) { Output.WriteLine(message); }
		public static void LogWarning(object message) { Output.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Output.WriteLine("Error: " + message); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public static class Gizmos
	{
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public static class Application
	{
		/// <summary>
		/// This is always LinuxPlayer, whatever machine runs it. Unity reports the platform that is
		/// actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		// The game's Assets folder: set by the host
		public static string dataPath = "Assets";
		public static string loadedLevelName { get { return Engine.LoadedLevelName; } }
		public static void LoadLevel(string name) { Engine.RequestLevel(name); }
		public static void Quit() { Engine.QuitRequested = true; }
	}

	public static class Resources
	{
		static Dictionary<string, Object> s_Prefabs = new Dictionary<string, Object>();

		// The host registers the prefabs that scripts load by path
		public static void RegisterPrefab(string path, Object prefab) { s_Prefabs[path] = prefab; }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			Object found;
			if (s_Prefabs.TryGetValue(path, out found))
			{
				if (type.IsInstanceOfType(found)) return found;
				GameObject go = found as GameObject;
				return go != null && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
			}
			// From disk only a TextAsset is ever made, so any other unregistered type gives null.
			// Unity also loads textures, audio clips and prefabs from Resources folders.
			if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
			string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
			{
				if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(path) || file.EndsWith(".cs")) continue;
				TextAsset asset = new TextAsset();
				asset.name = Path.GetFileName(path);
				// The bytes as they are: a byte-order mark stays at the start of the text, as in Unity
				asset.bytes = File.ReadAllBytes(file);
				return asset;
			}
			return null;
		}
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> list = Engine.FindObjects(type, false);
			foreach (Object prefab in s_Prefabs.Values) if (type.IsInstanceOfType(prefab)) list.Add(prefab);
			return list.ToArray();
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes;
		public string text { get { return new UTF8Encoding(false).GetString(bytes); } }
		public override string ToString() { return text; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type m_Type;
		public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; }
	}
}
