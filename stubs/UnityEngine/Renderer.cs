// Stand-in for the Unity engine (the host program): meshes, renderers and text meshes as data holders.
namespace UnityEngine
{
	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Renderer : Component
	{
		Material mMaterial;
		bool mInstanced;

		public int sortingOrder { get; set; }

		// Reading material gives this renderer its own copy of the shared one, as in Unity; none is set at first.
		public Material material
		{
			get
			{
				if (!mInstanced && mMaterial != null)
				{
					mMaterial = new Material(mMaterial);
					mInstanced = true;
				}
				return mMaterial;
			}
			set { mMaterial = value; mInstanced = false; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	// The font's material holds its glyphs; a text mesh is drawn only with a font and that material.
	public class Font : Object
	{
		public Material material { get; } = new Material(Shader.Find("GUI/Text Shader"));
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; }
		public Font font { get; set; }

		internal override void onAdded_()
		{
			gameObject.AddComponent<MeshRenderer>();
		}
	}
}
