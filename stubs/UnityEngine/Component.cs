// Stand-in for the Unity engine (the host program): a part attached to a GameObject.
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject mGameObject;

		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject.transform; } }
		public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }

		public T GetComponent<T>() where T : class { return mGameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : class { return mGameObject.GetComponents<T>(); }

		// Called right after the component is attached (Unity's RequireComponent and the like).
		internal virtual void onAdded_() { }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
		public bool isActiveAndEnabled { get { return enabled && gameObject.activeSelf; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool mStarted;
	}
}
