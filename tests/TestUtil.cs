using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Shared test helpers: the repo's folders, starting Root as the host does, stepping frames.
/// </summary>
static class TestUtil
{
	/// <summary>
	/// The folder holding MelbeFen.sln, found upward from the test assembly (its first location,
	/// also when the runner shadow-copies it).
	/// </summary>
	public static string RepoRoot
	{
		get
		{
			string dir = Path.GetDirectoryName(new Uri(typeof(TestUtil).Assembly.CodeBase).LocalPath);
			while (!File.Exists(Path.Combine(dir, "MelbeFen.sln")))
			{
				dir = Path.GetDirectoryName(dir);
			}
			return dir;
		}
	}

	/// <summary>
	/// Working folder 001_part, a clean engine, and Root created as the host creates it.
	/// </summary>
	public static Root StartRoot()
	{
		Environment.CurrentDirectory = Path.Combine(RepoRoot, "001_part");
		Engine.Reset();
		return new GameObject("Root").AddComponent<Root>();
	}

	/// <summary>
	/// Runs frames with the given keys held.
	/// </summary>
	public static void Step(int frames, params KeyCode[] held)
	{
		for (int i = 0; i < frames; ++i)
		{
			Engine.SetInput(held, false, false, Vector2.zero, "");
			Engine.Step();
		}
	}
}
