// Stand-in for the Unity engine (the host program): key codes (Unity's values).
namespace UnityEngine
{
	public enum KeyCode
	{
		C = 99, I = 105, J = 106, O = 111, P = 112, V = 118, X = 120,
		Delete = 127,
		RightArrow = 275, LeftArrow = 276,
		F1 = 282,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		Mouse0 = 323, Mouse1 = 324
	}
}
