// Stand-in for the Unity engine (the host program): the driver that plays Unity's part.
// Step() runs one frame; Reset() clears everything (for tests); SetInput() sets the frame's input.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> sObjects = new List<GameObject>();
		internal static List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		static List<Object> sDestroyQueue = new List<Object>();
		// What the last OnGUI pass drew (the stand-in's screen): label, box and window texts, and box textures.
		public static readonly List<string> GuiTexts = new List<string>();
		public static readonly List<Texture> GuiTextures = new List<Texture>();
		static Dictionary<Type, Dictionary<string, MethodInfo>> sMessages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		public static void Step()
		{
			startNew_();
			each_("FixedUpdate");
			Physics2D.step();
			each_("Update");
			each_("LateUpdate");
			GUI.beginFrame();
			each_("OnGUI");
			flushDestroy_();
			Input.endFrame();
			Time.frameCount++;
		}

		public static void Reset()
		{
			foreach (GameObject go in sObjects)
			{
				go.mDestroyed = true;
				foreach (Component c in go.mComponents) c.mDestroyed = true;
			}
			sObjects.Clear();
			sBehaviours.Clear();
			sDestroyQueue.Clear();
			Time.frameCount = 0;
			RenderTexture.active = null;
			Input.reset();
			GUI.reset();
			Random.InitState(0);
		}

		public static void SetInput(IEnumerable<KeyCode> held, bool mouse0, bool mouse1, Vector2 mousePos, string typed)
		{
			Input.set(held, mouse0, mouse1, mousePos, typed);
		}

		internal static void destroyLater(Object obj)
		{
			if (!ReferenceEquals(obj, null)) sDestroyQueue.Add(obj);
		}

		static void startNew_()
		{
			for (int i = 0; i < sBehaviours.Count; i++)
			{
				MonoBehaviour mb = sBehaviours[i];
				if (!mb.mStarted && mb.gameObject.activeSelf)
				{
					mb.mStarted = true;
					send(mb, "Start");
				}
			}
		}

		static void each_(string message)
		{
			MonoBehaviour[] list = sBehaviours.ToArray();
			foreach (MonoBehaviour mb in list)
			{
				if (mb.mStarted && mb.gameObject.activeSelf) send(mb, message);
			}
		}

		// The code destroys only GameObjects.
		static void flushDestroy_()
		{
			foreach (GameObject go in sDestroyQueue)
			{
				if (go.mDestroyed) continue;
				foreach (Component c in go.mComponents)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) sBehaviours.Remove(mb);
					c.mDestroyed = true;
				}
				go.mComponents.Clear();
				go.mDestroyed = true;
				sObjects.Remove(go);
			}
			sDestroyQueue.Clear();
		}

		// Calls the Unity message of that name declared on the class or a base, at any access level.
		internal static void send(MonoBehaviour mb, string message)
		{
			Type type = mb.GetType();
			Dictionary<string, MethodInfo> methods;
			if (!sMessages.TryGetValue(type, out methods)) sMessages[type] = methods = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (!methods.TryGetValue(message, out m))
			{
				for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				methods[message] = m;
			}
			if (m == null) return;
			try
			{
				m.Invoke(mb, null);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}
}
