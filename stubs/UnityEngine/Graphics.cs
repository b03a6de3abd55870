// Stand-in for the Unity engine (the host program): drawing of textures into RenderTexture.active.
namespace UnityEngine
{
	public static class GL
	{
		// The pixel rectangle (left, right, bottom, top) that maps onto the whole active target. The code
		// draws only between PushMatrix and PopMatrix, after LoadPixelMatrix with y down (bottom > top).
		internal static Rect sPixelRect;

		public static void PushMatrix() { }
		public static void PopMatrix() { }

		public static void LoadPixelMatrix(float left, float right, float bottom, float top)
		{
			sPixelRect = Rect.MinMaxRect(left, bottom, right, top);
		}
	}

	public static class Graphics
	{
		public static void DrawTexture(Rect screenRect, Texture texture)
		{
			DrawTexture(screenRect, texture, null);
		}

		// Blends the texture, tinted by the material's _Color, into the active render texture by its alpha.
		// The texture is drawn upright on screen: its row 0 along the screen-bottom edge of the rect.
		public static void DrawTexture(Rect screenRect, Texture texture, Material mat)
		{
			RenderTexture rt = RenderTexture.active;
			Rect m = GL.sPixelRect;
			Color tint = mat != null ? mat.GetColor("_Color") : Color.white;
			for (int py = 0; py < rt.height; py++)
			{
				float y = m.y + (py + 0.5f) / rt.height * m.height;
				float v = (screenRect.yMax - y) / screenRect.height;
				if (v < 0 || v >= 1) continue;
				for (int px = 0; px < rt.width; px++)
				{
					float x = m.x + (px + 0.5f) / rt.width * m.width;
					float u = (x - screenRect.xMin) / screenRect.width;
					if (u < 0 || u >= 1) continue;
					Color src = texture.sample_(u, v) * tint;
					int i = py * rt.width + px;
					Color dst = rt.mPixels[i];
					float sa = Mathf.Clamp01(src.a);
					Color o = src * sa + dst * (1 - sa);
					o.a = sa + dst.a * (1 - sa);
					rt.mPixels[i] = Texture.store_(o);
				}
			}
		}
	}
}
