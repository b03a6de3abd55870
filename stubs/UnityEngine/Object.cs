// Stand-in for the Unity engine (the host program): Object with Unity's null semantics, Destroy, Instantiate.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum HideFlags { HideAndDontSave = 61 }

	public class Object
	{
		internal bool mDestroyed;

		public string name { get; set; } = "";
		public HideFlags hideFlags { get; set; }

		public static void Destroy(Object obj)
		{
			Engine.destroyLater(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			// The code instantiates only GameObjects.
			GameObject go = original as GameObject;
			// Unlike Unity, which clones every component and appends "(Clone)" to the name, this
			// stub copies only name, layer and transform into a bare GameObject.
			GameObject copy = new GameObject(go.name);
			copy.layer = go.layer;
			copy.transform.position = go.transform.position;
			copy.transform.rotation = go.transform.rotation;
			copy.transform.localScale = go.transform.localScale;
			return copy as T;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return FindObjectsOfType<T>(false);
		}

		// As in Unity, objects of inactive GameObjects are left out unless includeInactive.
		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
		{
			List<T> list = new List<T>();
			foreach (GameObject go in Engine.sObjects)
			{
				if (!(includeInactive || go.activeSelf)) continue;
				T t = go as T;
				if (t != null) list.Add(t);
				foreach (Component c in go.mComponents)
				{
					T tc = c as T;
					if (tc != null) list.Add(tc);
				}
			}
			return list.ToArray();
		}

		static bool isNull_(Object o)
		{
			return ReferenceEquals(o, null) || o.mDestroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = isNull_(a), bn = isNull_(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !isNull_(o);
		}

		public override bool Equals(object other)
		{
			return this == (other as Object);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
