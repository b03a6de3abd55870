// Stand-in for the Unity engine (the host program): drawing of textures into RenderTexture.active.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GL
	{
		// The pixel rectangle (left, right, bottom, top) that maps onto the whole active target.
		internal static Rect sMatrix;
		internal static bool sPixelMatrix;
		static Stack<KeyValuePair<Rect, bool>> sStack = new Stack<KeyValuePair<Rect, bool>>();

		public static void PushMatrix() { sStack.Push(new KeyValuePair<Rect, bool>(sMatrix, sPixelMatrix)); }

		public static void PopMatrix()
		{
			if (sStack.Count == 0) return;
			KeyValuePair<Rect, bool> m = sStack.Pop();
			sMatrix = m.Key;
			sPixelMatrix = m.Value;
		}

		public static void LoadPixelMatrix(float left, float right, float bottom, float top)
		{
			sMatrix = Rect.MinMaxRect(left, bottom, right, top);
			sPixelMatrix = true;
		}

		public static void LoadPixelMatrix() { LoadPixelMatrix(0, Screen.width, 0, Screen.height); }

		internal static void reset()
		{
			sStack.Clear();
			sPixelMatrix = false;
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
			if (rt == null || texture == null || texture.width == 0 || screenRect.width == 0 || screenRect.height == 0) return;
			Rect m = GL.sPixelMatrix ? GL.sMatrix : Rect.MinMaxRect(0, 0, rt.width, rt.height);
			Color tint = mat != null ? mat.GetColor("_Color") : Color.white;
			bool up = m.height >= 0;
			for (int py = 0; py < rt.height; py++)
			{
				float y = m.y + (py + 0.5f) / rt.height * m.height;
				float v = up ? (y - screenRect.yMin) / screenRect.height : (screenRect.yMax - y) / screenRect.height;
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
