// Stand-in for the Unity engine (the host program): the namespace UnityEngine.Rendering, which WindMgr.cs
// names in a using directive; it needs one type to exist.
namespace UnityEngine.Rendering
{
	public enum BlendMode { }
}
