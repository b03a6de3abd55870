// Stand-in for the Unity engine (the host program): textures as pixel arrays (row 0 at the bottom).
using System;
using StbImageSharp;

namespace UnityEngine
{
	public enum TextureFormat { ARGB32 = 5 }
	public enum RenderTextureFormat { ARGB32 = 0 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

	public class Texture : Object
	{
		internal Color[] mPixels = new Color[0];
		internal int mWidth, mHeight;

		public int width { get { return mWidth; } }
		public int height { get { return mHeight; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public Vector2 texelSize { get { return new Vector2(1f / mWidth, 1f / mHeight); } }

		internal void resize_(int w, int h)
		{
			mWidth = w;
			mHeight = h;
			mPixels = new Color[w * h];
		}

		// Coordinates out of range repeat (Unity's default wrap mode).
		static int wrap_(int i, int n)
		{
			i %= n;
			return i < 0 ? i + n : i;
		}

		internal Color texel_(int x, int y)
		{
			return mPixels[wrap_(y, mHeight) * mWidth + wrap_(x, mWidth)];
		}

		// Colour at normalised (u, v), v up, filtered bilinearly (the textures the code draws are not Point).
		internal Color sample_(float u, float v)
		{
			float fx = u * mWidth - 0.5f, fy = v * mHeight - 0.5f;
			int x0 = Mathf.FloorToInt(fx), y0 = Mathf.FloorToInt(fy);
			float tx = fx - x0, ty = fy - y0;
			Color a = Color.Lerp(texel_(x0, y0), texel_(x0 + 1, y0), tx);
			Color b = Color.Lerp(texel_(x0, y0 + 1), texel_(x0 + 1, y0 + 1), tx);
			return Color.Lerp(a, b, ty);
		}

		// An 8-bit texture keeps each channel within 0..1 (a NaN becomes 0).
		internal static Color store_(Color c)
		{
			return new Color(ch_(c.r), ch_(c.g), ch_(c.b), ch_(c.a));
		}

		static float ch_(float f)
		{
			return float.IsNaN(f) ? 0 : Mathf.Clamp01(f);
		}
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			resize_(width, height);
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
		{
		}

		public Color GetPixel(int x, int y) { return texel_(x, y); }

		public void SetPixel(int x, int y, Color color)
		{
			mPixels[y * mWidth + x] = store_(color);
		}

		public void Apply() { }

		// Copies the source rectangle (pixels, from the bottom left) of RenderTexture.active to (destX, destY).
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture rt = RenderTexture.active;
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
				{
					int sx = (int)source.x + x, sy = (int)source.y + y;
					SetPixel(destX + x, destY + y, rt.mPixels[sy * rt.width + sx]);
				}
			}
		}

		// Decodes PNG (or JPG) bytes; the texture takes the image's size.
		public bool LoadImage(byte[] data)
		{
			ImageResult img;
			try
			{
				img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			resize_(img.Width, img.Height);
			for (int y = 0; y < img.Height; y++)
			{
				int src = (img.Height - 1 - y) * img.Width * 4;
				for (int x = 0; x < img.Width; x++, src += 4)
				{
					mPixels[y * img.Width + x] = new Color(img.Data[src] / 255f, img.Data[src + 1] / 255f, img.Data[src + 2] / 255f, img.Data[src + 3] / 255f);
				}
			}
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		bool mCreated;

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			resize_(width, height);
		}

		public static RenderTexture active { get; set; }

		public bool IsCreated() { return mCreated; }
		public bool Create() { mCreated = true; return true; }
	}
}
