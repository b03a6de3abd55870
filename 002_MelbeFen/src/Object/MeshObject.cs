using UnityEngine;
using MelbeFen.Graphic;

namespace MelbeFen.Object
{
	/// <summary>
	/// A textured quad: one frame of its texture, placed at Position, turned by DrawAngle and
	/// scaled by DrawScale about the texture's pivot. One world unit is one pixel.
	/// </summary>
	public class MeshObject : MonoBehaviour
	{
		public Vector3 Position;
		public float DrawAngle;
		public Vector2 DrawScale = Vector2.one;
		public int DrawOrder;
		public int DrawIndex;

		// Corner offsets in units of the frame size: (0.5, 0) moves a corner half a frame width.
		public Vector2 VtxOffsetLT;
		public Vector2 VtxOffsetRT;
		public Vector2 VtxOffsetLB;
		public Vector2 VtxOffsetRB;

		protected AnimTexture mTexture;

		private Mesh mMesh;
		private MeshRenderer mRenderer;

		private void Awake()
		{
			// The quad's layout is fixed; LateUpdate only moves its four corners.
			mMesh = new Mesh();
			mMesh.vertices = new Vector3[4];
			mMesh.uv = new Vector2[] { new Vector2(0, 1), new Vector2(1, 1), new Vector2(0, 0), new Vector2(1, 0) };
			mMesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };
			gameObject.AddComponent<MeshFilter>().sharedMesh = mMesh;
			mRenderer = gameObject.AddComponent<MeshRenderer>();
			mRenderer.material = new Material(Shader.Find("Sprites/Default"));
		}

		public virtual void Start()
		{
		}

		public virtual void LateUpdate()
		{
			transform.position = Position;
			transform.rotation = Quaternion.AngleAxis(DrawAngle, getRotateReversal() * Vector3.forward);
			transform.localScale = new Vector3(DrawScale.x, DrawScale.y, 1.0f);
			mRenderer.sortingOrder = DrawOrder;

			Texture2D image = mTexture.getImage(DrawIndex);
			Vector2 pivot = mTexture.getPivot();
			Vector2 size = new Vector2(image.width, image.height);
			Vector2 lt = new Vector2(-pivot.x, 1.0f - pivot.y);
			Vector2 rb = new Vector2(1.0f - pivot.x, -pivot.y);

			mMesh.vertices = new Vector3[] {
				Math.mul(lt + VtxOffsetLT, size),
				Math.mul(new Vector2(rb.x, lt.y) + VtxOffsetRT, size),
				Math.mul(new Vector2(lt.x, rb.y) + VtxOffsetLB, size),
				Math.mul(rb + VtxOffsetRB, size),
			};
			mRenderer.material.mainTexture = image;
		}

		/// <summary>
		/// A mirrored object (negative DrawScale.x) turns the other way round.
		/// </summary>
		protected virtual float getRotateReversal()
		{
			return Mathf.Sign(DrawScale.x);
		}

		public virtual void loadImage(string path, int num, Vector2 center)
		{
			mTexture = new AnimTexture(path, num, center);
		}

		public void setTexture(AnimTexture texture)
		{
			mTexture = texture;
		}

		public AnimTexture getTexture()
		{
			return mTexture;
		}

		public void setCenter(Vector2 center)
		{
			mTexture.Center = center;
		}

		public Vector2 getCenter()
		{
			return mTexture.Center;
		}
	}
}
