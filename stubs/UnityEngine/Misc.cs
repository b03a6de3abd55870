// Stand-in for the Unity engine (the host program): Debug, Application, Resources, Screen.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Application
	{
		public static string dataPath { get { return Path.Combine(Environment.CurrentDirectory, "Data"); } }
	}

	// Assets under Resources/ are packed by the Unity editor; none ship here, so nothing is found.
	public static class Resources
	{
		public static Object Load(string path) { return null; }

		// The engine's own built-in assets, such as its default font.
		public static T GetBuiltinResource<T>(string path) where T : Object, new() { return new T(); }
	}

	public static class Screen
	{
		public static int width { get { return 640; } }
		public static int height { get { return 480; } }
	}
}
