// Stand-in for the Unity engine (the host program): keys, mouse and typed text as Engine.SetInput gave them.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static HashSet<KeyCode> sHeld = new HashSet<KeyCode>();
		static HashSet<KeyCode> sPrev = new HashSet<KeyCode>();
		static Vector3 sMouse;

		public static Vector3 mousePosition { get { return sMouse; } }
		public static string inputString { get; private set; } = "";

		public static bool GetKey(KeyCode key) { return sHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return sHeld.Contains(key) && !sPrev.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

		internal static void set(IEnumerable<KeyCode> held, bool mouse0, bool mouse1, Vector2 mousePos, string typed)
		{
			sHeld = new HashSet<KeyCode>(held ?? new KeyCode[0]);
			if (mouse0) sHeld.Add(KeyCode.Mouse0);
			if (mouse1) sHeld.Add(KeyCode.Mouse1);
			sMouse = new Vector3(mousePos.x, mousePos.y, 0);
			inputString = typed;
		}

		// The frame is over: what was held becomes "last frame"; typed text is used up.
		internal static void endFrame()
		{
			sPrev = new HashSet<KeyCode>(sHeld);
			inputString = "";
		}

		internal static void reset()
		{
			sHeld.Clear();
			sPrev.Clear();
			sMouse = Vector3.zero;
			inputString = "";
		}
	}
}
