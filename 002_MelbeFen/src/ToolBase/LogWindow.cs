/*
 * Collects log lines in one static list shared by every LogWindow, echoes each line to Debug.Log,
 * and draws the lines in a draggable window.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.ToolBase
{
	/// <summary>
	/// Keeps the latest log lines, prints each through Debug.Log and shows them in a window.
	/// </summary>
	public class LogWindow : MonoBehaviour
	{
		private const int			cLineMax = 6;
		private const int			cWindowId = 0x4C4F47;
		private static List<string>	sLines = new List<string>();
		private Rect				mWindowRect = new Rect(0, 360, 400, 120);

		public static void AddLog(string category, object message)
		{
			string line = "[" + category + "] " + message;
			Debug.Log(line);
			sLines.Add(line);
			// Only the latest six lines are kept, so adding a seventh drops the oldest.
			if (sLines.Count > cLineMax)
			{
				sLines.RemoveAt(0);
			}
		}

		private void OnGUI()
		{
			mWindowRect = GUI.Window(cWindowId, mWindowRect, drawWindow_, "Log");
		}

		private void drawWindow_(int id)
		{
			for (int i = 0; i < sLines.Count; ++i)
			{
				// Each line gets a 16-pixel row, starting 20 pixels below the window's top.
				GUI.Label(new Rect(4, 20 + i * 16, mWindowRect.width - 8, 16), sLines[i]);
			}
			GUI.DragWindow();
		}
	}
}
