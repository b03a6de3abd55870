// Stand-in for the Unity engine (the host program): a part attached to a GameObject.
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject mGameObject;

		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject.transform; } }

		public T GetComponent<T>() where T : class { return mGameObject.GetComponent<T>(); }

		// Called right after the component is attached (Unity's RequireComponent and the like).
		internal virtual void onAdded_() { }
	}

	public class Behaviour : Component
	{
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool mStarted;
	}
}
