using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using MelbeFen;
using MelbeFen.Doll;
using UnityEngine;

/// <summary>
/// The host's part: does for the game what Unity does. Run from 001_part; one frame per line of
/// standard input. A line lists what is held that frame: KeyCode names, Mouse0/Mouse1, @X,Y (mouse
/// in screen pixels), "text" (typed), xN (the line N times).
/// </summary>
static class Program
{
	static void Main()
	{
		CultureInfo inv = CultureInfo.InvariantCulture;
		new GameObject("Root").AddComponent<Root>();

		Vector2 mouse = Vector2.zero;
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			List<KeyCode> held = new List<KeyCode>();
			string typed = "";
			int repeat = 1;
			foreach (Match m in Regex.Matches(line, "\"[^\"]*\"|\\S+"))
			{
				string t = m.Value;
				if (t[0] == '"')
				{
					typed = t.Substring(1, t.Length - 2);
				}
				else if (t[0] == '@')
				{
					string[] xy = t.Substring(1).Split(',');
					mouse = new Vector2(float.Parse(xy[0], inv), float.Parse(xy[1], inv));
				}
				else if (Regex.IsMatch(t, "^x[0-9]+$"))
				{
					repeat = int.Parse(t.Substring(1), inv);
				}
				else
				{
					held.Add((KeyCode)Enum.Parse(typeof(KeyCode), t));
				}
			}

			for (int i = 0; i < repeat; ++i)
			{
				// Typed text arrives once; held keys and buttons stay held for every repeat.
				Engine.SetInput(held, held.Contains(KeyCode.Mouse0), held.Contains(KeyCode.Mouse1), mouse, i == 0 ? typed : "");
				Engine.Step();

				DollObject player = RootSystem.getPlayerObject();
				if (player)
				{
					Vector3 pos = player.transform.position;
					Console.WriteLine(string.Format(inv, "frame {0} pos ({1:0.##}, {2:0.##}) motion {3}", Time.frameCount, pos.x, pos.y, player.getMotionName()));
				}
				else
				{
					Console.WriteLine("frame " + Time.frameCount + " no player");
				}
			}
		}
	}
}
