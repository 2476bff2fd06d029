// Stand-in for the Unity engine (UnityEngine): the immediate-mode GUI.
// A plain replacement written for this project so the scripts run outside Unity; not Unity's code.
// Nothing is drawn: each frame's calls are recorded so the host can print them, and press a button by its label.
// A slider follows the mouse while the button is down on its track, as a drag does.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft = 0, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyle
	{
		public int fontSize;
		public TextAnchor alignment;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { fontSize = other.fontSize; alignment = other.alignment; }
	}

	public class GUISkin : Object
	{
		public GUIStyle box = new GUIStyle();
		public GUIStyle textArea = new GUIStyle();
		public GUIStyle label = new GUIStyle();
		public GUIStyle button = new GUIStyle();
	}

	public static class GUI
	{
		public static GUISkin skin = new GUISkin();
		static List<string> s_Current = new List<string>();
		static string s_PressLabel;
		static string s_LastBox = "";

		// What the last frame's OnGUI calls showed, one line each
		public static List<string> LastFrame = new List<string>();

		// The host presses the GUI button (or selection grid cell) with this label during the next frame; false if none showed it last frame
		public static bool Press(string label)
		{
			if (!LastFrame.Exists(l => l == "Button: " + label || (l.StartsWith("Grid: ") && (" | " + l.Substring(6)).Contains(" | " + label + " ")))) return false;
			s_PressLabel = label;
			return true;
		}

		internal static bool PressPending { get { return s_PressLabel != null; } }
		internal static void BeginFrame() { s_Current = new List<string>(); }
		internal static void EndFrame()
		{
			LastFrame = s_Current;
			s_PressLabel = null;
		}

		public static bool Button(Rect position, string text)
		{
			s_Current.Add("Button: " + text);
			if (s_PressLabel != text) return false;
			s_PressLabel = null;
			return true;
		}
		public static void Box(Rect position, string text) { s_Current.Add("Box: " + text); s_LastBox = text; }
		public static void Box(Rect position, string text, GUIStyle style) { Box(position, text); }
		public static void Label(Rect position, string text) { s_Current.Add("Label: " + text); }
		public static void Label(Rect position, Texture image) { s_Current.Add("Label: [image]"); }
		// Named by the box drawn before it; its track's ends are given as screen points (y up), where a press moves it
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			Vector2 mouse = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			if (Input.GetMouseButton(0) && mouse.x >= position.x && mouse.x <= position.xMax && mouse.y >= position.y && mouse.y <= position.yMax)
				value = Mathf.Lerp(leftValue, rightValue, Mathf.InverseLerp(position.x, position.xMax, mouse.x));
			s_Current.Add(string.Format(CultureInfo.InvariantCulture, "Slider: {0} {1:0.##} from ({2:0}, {4:0}) to ({3:0}, {4:0})",
				s_LastBox.Trim(' ', ':'), value, System.Math.Ceiling(position.x), System.Math.Floor(position.xMax), Screen.height - position.y - position.height / 2f));
			return value;
		}
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
		{
			s_Current.Add("Grid: " + string.Join(" | ", texts) + " (" + selected + ")");
			for (int i = 0; i < texts.Length; i++)
				if (s_PressLabel == texts[i]) { s_PressLabel = null; return i; }
			return selected;
		}
	}
}
