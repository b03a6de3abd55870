/*
 * Builds a wind field each frame. Callers queue WindInfo entries with addWind; update paints them
 * into a 256x256 render texture covering the camera view and copies it to a readable texture;
 * getWindVector samples that copy at a world position. The queue is cleared after each update, so
 * winds must be added again every frame before update runs, and getWindVector reads the field
 * painted by the last update. Each texel stores direction in red and green, mapped from -1..1 to
 * 0..1, and strength in alpha.
 */
using MelbeFen;
using MelbeFen.Graphic;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace MelbeFen.Map
{
	public class WindMgr
	{
		public class WindInfo
		{
			public enum TypeId
			{
				cCircle,
				cDirectionalCircle,
			}

			public TypeId Type;
			public Vector2 Pos = Vector2.zero;
			public Vector2 Size = Vector2.one;
			public Vector2 Direction = Vector2.zero;
			public float Power = 1.0f;
		}

		private List<WindInfo> mWindList = new List<WindInfo>(256);
		public RenderTexture mRenderTexture;
		private Texture2D	mEmissionCircleWind;
		private Texture2D	mWhiteCircleWind;
		private Texture2D	mDefaultValue;
		private Texture2D	mWindValue;
		private Material	mMaterial;

		public RenderTexture RenderTexture
		{
			get
			{
				return mRenderTexture;
			}
		}

		public void initialize()
		{
			mRenderTexture = new RenderTexture(256, 256, 0, RenderTextureFormat.ARGB32);
			mMaterial = new Material(Shader.Find("Unlit/TransparentWithAlpha"));
			mWindValue = new Texture2D(mRenderTexture.width, mRenderTexture.height);
			mDefaultValue = new Texture2D(1, 1);
			// Neutral texel: red and green of 0.5 decode to a zero vector.
			mDefaultValue.SetPixel(0, 0, new Color(0.5f, 0.5f, 0, 1));
			mDefaultValue.Apply();

			mEmissionCircleWind = new Texture2D(32, 32, TextureFormat.ARGB32, true);
			for (int y = 0; y < 32; ++y)
			{
				for (int x = 0; x < 32; ++x)
				{
					Vector2 vec = new Vector2(x, y) - new Vector2(16, 16);
					float length = vec.magnitude;
					// Alpha falls linearly from 1 at the centre to 0 at a radius of 16 texels, so
					// the wind weakens toward the edge.
					float alpha = Mathf.Max(0.0f, 1.0f - (length / 16.0f));
					// The direction is halved into 0..1, as getWindVector decodes it. The centre
					// texel has length 0 and keeps a zero direction.
					vec = vec.normalized * 0.5f + new Vector2(0.5f, 0.5f);
					mEmissionCircleWind.SetPixel(x, y, new Color(vec.x, vec.y, 0.0f, alpha));
				}
			}
			mEmissionCircleWind.filterMode = FilterMode.Trilinear;
			mEmissionCircleWind.Apply();

			mWhiteCircleWind = new Texture2D(32, 32, TextureFormat.ARGB32, true);
			for (int y = 0; y < 32; ++y)
			{
				for (int x = 0; x < 32; ++x)
				{
					Vector2 vec = new Vector2(x, y) - new Vector2(16, 16);
					float length = vec.magnitude;
					float alpha = Mathf.Max(0.0f, 1.0f - (length / 16.0f));
					// White, carrying only the alpha falloff; the direction comes from the
					// material tint set in update.
					mWhiteCircleWind.SetPixel(x, y, new Color(1.0f, 1.0f, 1.0f, alpha));
				}
			}
			mWhiteCircleWind.filterMode = FilterMode.Trilinear;
			mWhiteCircleWind.Apply();

			TextureVisualizer.addTexture(mEmissionCircleWind);
			TextureVisualizer.addTexture(mWhiteCircleWind);
			TextureVisualizer.addTexture(mRenderTexture);
		}

		public void addWind(WindInfo info)
		{
			mWindList.Add(info);
		}

		public void update()
		{
			if (!mRenderTexture.IsCreated())
			{
				mRenderTexture.Create();
			}
			RenderTexture.active = this.mRenderTexture;

			GL.PushMatrix();
			// Pixel-space projection in camera pixels with y running downward, spanning the whole
			// 256x256 target.
			GL.LoadPixelMatrix(0, RootSystem.Camera.pixelWidth, RootSystem.Camera.pixelHeight, 0);
			Graphics.DrawTexture(new Rect(0, 0, RootSystem.Camera.pixelWidth, RootSystem.Camera.pixelHeight), mDefaultValue);

			foreach (WindInfo info in mWindList)
			{
				Vector2 pos = RootSystem.Camera.WorldToScreenPoint(info.Pos);
				// Screen y is flipped to match the downward y of the pixel matrix.
				pos.y = RootSystem.Camera.pixelHeight - pos.y;
				switch (info.Type)
				{
					case WindInfo.TypeId.cCircle:
						{
							// Size is in camera pixels; subtracting half of it centres the circle
							// on the wind position.
							pos -= info.Size * 0.5f;

							// Power goes in as the tint alpha, with a white tint colour.
							mMaterial.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, info.Power));
							Graphics.DrawTexture(new Rect(pos, info.Size), mEmissionCircleWind, mMaterial);
						}
						break;

					case WindInfo.TypeId.cDirectionalCircle:
						{
							pos -= info.Size * 0.5f;

							// Direction is encoded like the texels: (1,0) becomes red 1, green
							// 0.5.
							mMaterial.SetColor("_Color", new Color(info.Direction.x * 0.5f + 0.5f, info.Direction.y * 0.5f + 0.5f, 0, info.Power));
							Graphics.DrawTexture(new Rect(pos, info.Size), mWhiteCircleWind, mMaterial);
						}
						break;
				}
			}

			GL.PopMatrix();

			// ReadPixels copies from the active render texture, so it must run before active is
			// reset.
			mWindValue.ReadPixels(new Rect(0, 0, mRenderTexture.width, mRenderTexture.height), 0, 0);
			mWindValue.Apply();
			RenderTexture.active = null;

			mWindList.Clear();
		}

		private Vector2 getTexcoord_(Vector3 game_pos)
		{
			Vector3 screen_pos = RootSystem.Camera.WorldToScreenPoint(game_pos);

			screen_pos.x /= RootSystem.Camera.pixelWidth;
			screen_pos.y /= RootSystem.Camera.pixelHeight;

			return new Vector2(screen_pos.x, screen_pos.y);
		}

		public Vector2 getWindVector(Vector3 pos)
		{
			Vector2 texcoord = getTexcoord_(pos);

			Vector2 conv_texcoord = new Vector2(texcoord.x * mRenderTexture.width, texcoord.y * mRenderTexture.height);

			Color wind_color = mWindValue.GetPixel((int)conv_texcoord.x, (int)conv_texcoord.y);
			Vector2 wind_vec = new Vector2(wind_color.r, wind_color.g);

			// Decodes the texel: red 1, green 0.5 and alpha 0.5 give (1-0.5)*2*0.5 = 0.5 along x
			// and 0 along y.
			return (wind_vec - new Vector2(0.5f, 0.5f)) * 2 * wind_color.a;
		}
	}
}
