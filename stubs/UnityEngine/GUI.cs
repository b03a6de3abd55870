// Stand-in for the Unity engine (the host program): immediate-mode GUI, one pass a frame (OnGUI) with the
// frame's input. GUI coordinates have y down from the top of the screen; inside GUI.Window they are
// relative to the window.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUILayoutOption
	{
		internal float mValue;
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		internal static Vector2 sOrigin;
		static bool sPressUsed;
		static string sFocus;
		static int sDragId = -1;
		static int sWindowId;
		static Rect sWindowRect;
		static Vector2 sMouse, sPrevMouse;

		internal static void beginFrame()
		{
			sOrigin = Vector2.zero;
			sPressUsed = false;
			Engine.GuiTexts.Clear();
			Engine.GuiTextures.Clear();
			sPrevMouse = sMouse;
			sMouse = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		}

		internal static void reset()
		{
			sFocus = null;
			sDragId = -1;
			Engine.GuiTexts.Clear();
			Engine.GuiTextures.Clear();
			sMouse = sPrevMouse = Vector2.zero;
		}

		// The mouse in the current GUI coordinates.
		internal static Vector2 mouse { get { return sMouse - sOrigin; } }

		// True once a frame: this frame's left press lies in the rect and no control took it yet.
		internal static bool press(Rect r)
		{
			if (sPressUsed || !Input.GetMouseButtonDown(0) || !r.Contains(mouse)) return false;
			sPressUsed = true;
			return true;
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			Engine.GuiTexts.Add(text);
			sWindowId = id;
			sWindowRect = clientRect;
			sOrigin = clientRect.position;
			GUILayout.begin(new Vector2(8, 20), clientRect.width - 16);
			func(id);
			return sWindowRect;
		}

		// The code calls it inside window functions only. A press in the window starts dragging the window;
		// it follows the mouse while held.
		public static void DragWindow()
		{
			if (sDragId == sWindowId)
			{
				if (Input.GetMouseButton(0)) sWindowRect.position += sMouse - sPrevMouse;
				else sDragId = -1;
			}
			else if (press(new Rect(Vector2.zero, sWindowRect.size)))
			{
				sDragId = sWindowId;
			}
		}

		public static void Label(Rect position, string text) { Engine.GuiTexts.Add(text); }
		public static void Box(Rect position, string text) { Engine.GuiTexts.Add(text); }
		public static void Box(Rect position, Texture image) { Engine.GuiTextures.Add(image); }

		public static bool Button(Rect position, string text)
		{
			return press(position);
		}

		public static bool Toggle(Rect position, bool value, string text)
		{
			return press(position) ? !value : value;
		}

		// Takes keyboard focus on a press in its rect (a press elsewhere drops it), then takes the typed
		// text: '\b' deletes the last character, maxLength is kept.
		public static string TextField(Rect position, string text, int maxLength)
		{
			Rect abs = new Rect(position.position + sOrigin, position.size);
			string key = abs.ToString();
			if (Input.GetMouseButtonDown(0))
			{
				if (press(position)) sFocus = key;
				else if (sFocus == key) sFocus = null;
			}
			if (sFocus != key) return text;
			string s = text ?? "";
			foreach (char c in Input.inputString)
			{
				if (c == '\b') { if (s.Length > 0) s = s.Substring(0, s.Length - 1); }
				else if (s.Length < maxLength) s += c;
			}
			return s;
		}
	}

	// Automatic layout: controls are stacked in rows of 20 pixels from (8, 20) of the window (the code
	// lays out only inside windows).
	public static class GUILayout
	{
		const float cRow = 20;
		static Vector2 sCursor;
		static float sWidth;
		static Stack<float[]> sScroll = new Stack<float[]>();

		internal static void begin(Vector2 start, float width)
		{
			sCursor = start;
			sWidth = width;
		}

		public static GUILayoutOption Width(float width) { return new GUILayoutOption { mValue = width }; }

		static float width_(GUILayoutOption[] options)
		{
			return options.Length > 0 ? options[0].mValue : sWidth;
		}

		// The scroll view is as tall as its content; scrollPosition shifts the content up.
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			sScroll.Push(new float[] { sWidth, scrollPosition.y });
			sWidth = width_(options);
			sCursor.y -= scrollPosition.y;
			return scrollPosition;
		}

		public static void EndScrollView()
		{
			float[] s = sScroll.Pop();
			sWidth = s[0];
			sCursor.y += s[1];
		}

		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
		{
			float cell = width_(options) / xCount;
			int rows = (texts.Length + xCount - 1) / xCount;
			for (int i = 0; i < texts.Length; i++)
			{
				if (GUI.press(new Rect(sCursor.x + (i % xCount) * cell, sCursor.y + (i / xCount) * cRow, cell, cRow))) selected = i;
			}
			sCursor.y += rows * cRow;
			return selected;
		}
	}
}
