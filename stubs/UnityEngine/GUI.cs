// Stand-in for the Unity engine (UnityEngine): the immediate-mode GUI.
// A plain replacement written for this project so the scripts run outside Unity; not Unity's code.
// Nothing is drawn: each frame's calls are recorded so the host can print them, and press a button or grid cell by its label.
using System.Collections.Generic;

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
		static List<string> s_Current = new List<string>(), s_Labels = new List<string>(), s_LastLabels = new List<string>();
		static string s_PressLabel;
		static bool s_bPressed;

		// What the last frame's OnGUI calls showed, one line each
		public static List<string> LastFrame = new List<string>();

		// The host presses the GUI button (or selection grid cell) with this label during the next frame; false if none showed it last frame
		public static bool Press(string label)
		{
			if (!s_LastLabels.Contains(label)) return false;
			s_PressLabel = label;
			return true;
		}

		internal static void BeginFrame() { s_Current = new List<string>(); s_Labels = new List<string>(); }
		// True when a control was pressed during the frame: the screen it leads to is drawn again
		internal static bool EndFrame()
		{
			LastFrame = s_Current;
			s_LastLabels = s_Labels;
			s_PressLabel = null;
			bool bPressed = s_bPressed;
			s_bPressed = false;
			return bPressed;
		}

		public static bool Button(Rect position, string text)
		{
			s_Current.Add("Button: " + text);
			s_Labels.Add(text);
			if (s_PressLabel != text) return false;
			s_PressLabel = null;
			return s_bPressed = true;
		}
		public static void Box(Rect position, string text) { s_Current.Add("Box: " + text); }
		public static void Box(Rect position, string text, GUIStyle style) { Box(position, text); }
		public static void Label(Rect position, string text) { s_Current.Add("Label: " + text); }
		public static void Label(Rect position, Texture image) { s_Current.Add("Label: [image]"); }
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			s_Current.Add("Slider: " + value);
			return value;
		}
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
		{
			s_Current.Add("Grid: " + string.Join(" | ", texts) + " (" + selected + ")");
			s_Labels.AddRange(texts);
			for (int i = 0; i < texts.Length; i++)
				if (s_PressLabel == texts[i]) { s_PressLabel = null; s_bPressed = true; return i; }
			return selected;
		}
	}
}
