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
			set { mMaterial = value; mInstanced = false; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; }

		internal override void onAdded_()
		{
			gameObject.AddComponent<MeshRenderer>();
		}
	}
}
