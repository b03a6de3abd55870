// Stand-in for the Unity engine (the host program): orthographic camera, 640x480 pixels; with
// orthographicSize 240 one world unit is one pixel and the camera's position is the screen centre.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 240;
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		float scale_() { return pixelHeight / (2 * orthographicSize); }

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			float s = scale_();
			return new Vector3((p.x - c.x) * s + pixelWidth / 2f, (p.y - c.y) * s + pixelHeight / 2f, p.z - c.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			float s = scale_();
			return new Vector3((p.x - pixelWidth / 2f) / s + c.x, (p.y - pixelHeight / 2f) / s + c.y, p.z + c.z);
		}
	}
}
