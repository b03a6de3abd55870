// Stand-in for the Unity engine (the host program): scene object holding components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PrimitiveType { Sphere = 0, Cube = 3 }

	public sealed class GameObject : Object
	{
		internal List<Component> mComponents = new List<Component>();
		bool mActive = true;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			Engine.sObjects.Add(this);
			transform = AddComponent<Transform>();
		}

		public Transform transform { get; private set; }
		public int layer { get; set; }
		public bool activeSelf { get { return mActive; } }

		public void SetActive(bool value)
		{
			mActive = value;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshRenderer>();
			return go;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.mGameObject = this;
			mComponents.Add(c);
			c.onAdded_();
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Engine.sBehaviours.Add(mb);
				// Awake is sent at once even after SetActive(false), whereas Unity waits until the
				// object is active.
				Engine.send(mb, "Awake");
			}
			return c;
		}

		public T GetComponent<T>() where T : class
		{
			foreach (Component c in mComponents)
			{
				T t = c as T;
				if (t != null) return t;
			}
			return null;
		}
	}
}
