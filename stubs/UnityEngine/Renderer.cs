// Stand-in for the Unity engine (the host program): meshes, renderers and text meshes as data holders.
namespace UnityEngine
{
	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public int[] triangles { get; set; } = new int[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			triangles = new int[0];
		}

		public void RecalculateBounds() { }
		public void RecalculateNormals() { }
	}

	public class MeshFilter : Component
	{
		Mesh mMesh;

		public Mesh sharedMesh { get { return mMesh; } set { mMesh = value; } }
		public Mesh mesh { get { if (mMesh == null) mMesh = new Mesh(); return mMesh; } set { mMesh = value; } }
	}

	public class Renderer : Component
	{
		Material mMaterial;
		bool mInstanced;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public Material sharedMaterial { get { return mMaterial; } set { mMaterial = value; mInstanced = false; } }

		// Reading material gives this renderer its own copy of the shared one, as in Unity.
		public Material material
		{
			get
			{
				if (!mInstanced)
				{
					mMaterial = mMaterial != null ? new Material(mMaterial) : new Material(Shader.Find("Standard"));
					mInstanced = true;
				}
				return mMaterial;
			}
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; }
		public Color color { get; set; } = Color.white;

		internal override void onAdded_()
		{
			if (gameObject.GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>();
		}
	}
}
