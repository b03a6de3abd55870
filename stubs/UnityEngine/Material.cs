// Stand-in for the Unity engine (the host program): shaders and materials as data holders.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			return new Shader();
		}
	}

	public class Material : Object
	{
		Dictionary<string, Color> mColors = new Dictionary<string, Color>();

		public Material(Shader shader)
		{
		}

		public Material(Material source)
		{
			mainTexture = source.mainTexture;
			mColors = new Dictionary<string, Color>(source.mColors);
		}

		public Texture mainTexture { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public void SetColor(string name, Color value) { mColors[name] = value; }

		// The code reads only colours it has set.
		public Color GetColor(string name) { return mColors[name]; }
	}

	// Nothing reads a sprite's data.
	public class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite();
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite();
		}
	}
}
