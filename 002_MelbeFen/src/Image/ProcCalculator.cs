using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.Image
{
	/// <summary>
	/// Keeps the latest time of each stopwatch label and shows them while IsDraw
	/// (drawn from RootSystem.OnGUI).
	/// </summary>
	public static class ProcCalculator
	{
		public static bool IsDraw = false;

		private static Dictionary<string, double> sTime = new Dictionary<string, double>();

		public static void setTime(string label, double ms)
		{
			sTime[label] = ms;
		}

		public static void draw()
		{
			if (!IsDraw)
			{
				return;
			}
			float y = 0;
			foreach (KeyValuePair<string, double> pair in sTime)
			{
				GUI.Label(new Rect(4, y, 240, 20), pair.Key + " : " + pair.Value.ToString("0.00") + " ms");
				y += 16;
			}
		}
	}
}
