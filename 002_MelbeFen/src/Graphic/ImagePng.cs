/*
 * Loads a PNG image into a Texture2D, either from a plain PNG file or from a companion .spr file
 * whose bytes are the PNG XORed with one fixed byte. Loading a plain file also writes the .spr
 * next to it if that file is missing. Loading a .spr uses a .png with the same name instead when
 * one exists. Width and height are read from the PNG header, the texture is set to bilinear
 * filtering, and its fully transparent pixels get new RGB values. The sprite and texture methods
 * use the stored texture and size, so load must run before them.
 */
using System.Collections.Generic;
using UnityEngine;

using MelbeFen.Basis;

namespace MelbeFen.Graphic
{
    /// <summary>
    /// 画像ロードクラス
    /// </summary>
    class ImagePng
    {
        //====================================================================
        // メンバ変数

        // Textureクラス
        private Texture2D mTexture = null;

        // 画像幅
        private int mWidth = 0;

        // 画像高さ
        private int mHeight = 0;

        /// <summary>
        /// 見るだけの画像復号化コード
        /// </summary>
        private const byte DecryptKey = 0xAF;
        //====================================================================
        // メンバ関数

        /// <summary>
        /// 暗号化画像生成
        /// </summary>
        private void createCryptImage_(byte[] data, string path)
        {
            BinaryData file = new BinaryData();

            foreach (byte s in data)
            {
                // XOR with the same byte both encodes and decodes, so load reverses this by
                // applying DecryptKey again.
                file.writeUnSigned1byte(DecryptKey ^ s);
            }

            file.commit();
            file.saveFile(path);
        }

        /// <summary>
        /// 読み込み
        /// 一応暗号化
        /// </summary>
        public bool load(string path)
        {
            byte[] data = null;

            // もしスプライト単体情報の場合
            if (System.IO.Path.GetExtension(path) == ".spr")
            {
                // まだほんとうの画像ファイルがあるか探す
                string png_path = System.IO.Path.ChangeExtension(path, "png");
                // ChangeExtension adds the dot itself, so a.spr looks for a.png in the same
                // folder.
                if (System.IO.File.Exists(png_path))
                {
                    // あったので暗号解除しない
                    BinaryData work = new BinaryData(png_path);
                    data = work.getData();
                }
                else
                {
                    // なかったら暗号解除
                    BinaryData work = new BinaryData(path);
                    byte[] crypt_data = work.getData();
                    byte[] plain_data = new byte[crypt_data.Length + 1];

                    for (int i = 0; i < crypt_data.Length; ++i)
                    {
                        plain_data[i] = (byte)(DecryptKey ^ crypt_data[i]);
                    }
                    plain_data[crypt_data.Length] = 0x82;   // 末尾に1バイト付加
                    data = plain_data;
                }
            }
            else
            {
                // データ読み込み
                BinaryData binFile = new BinaryData(path);
                data = binFile.getData();

                // 対応するsprが存在しなければ暗号化して生成
                string spr_path = System.IO.Path.ChangeExtension(path, "spr");
                // An existing .spr is left as it is, even if the .png now differs from it.
                if (!System.IO.File.Exists(spr_path))
                {
                    createCryptImage_(data, spr_path);
                }
            }

            // PNG画像サイズ取得
            // 16バイト目から幅、高さは先頭から４バイトずつに入っている、ビッグエンディアン
            int base_pos = 16;

            // This is a big-endian build-up: the bytes 00 00 01 40 give ((0*256+0)*256+1)*256+64 =
            // 320. Data shorter than 24 bytes makes this indexing throw.
            int width = 0;
            for (int i = 0; i < 4; ++i)
            {
                width = width * 256 + data[base_pos++];
            }

            int height = 0;
            for (int i = 0; i < 4; ++i)
            {
                height = height * 256 + data[base_pos++];
            }

            // The stored size comes from the header, not from the loaded texture.
            mWidth = width;
            mHeight = height;

            // PNGの場合Textureへ
            mTexture = new Texture2D(1, 1);
            // LoadImage replaces the 1x1 placeholder with the decoded image at its own size.
            mTexture.LoadImage(data);

            mTexture.filterMode = FilterMode.Bilinear;

			// 透明ピクセルのエラーを解消する
			resolveAlphaError();

			// There is no path that returns false; whenever the method returns, the result is
			// true.
			return true;
        }

		/// <summary>
		/// ピクセルのエラーを解消する
		/// </summary>
		public void resolveAlphaError()
		{
			// load always sets Bilinear, so this early exit only takes effect when the method is
			// called again after the filter mode has changed.
			if ( mTexture.filterMode == FilterMode.Point )
			{
				return;
			}

			// 一定以上のサイズがあったら対応しない
			if ( mTexture.width > 320 )
			{
				// If either side is over 320 pixels the pass is skipped, so a 320x320 image is
				// processed but a 321x10 image is not.
				return;
			}

			if ( mTexture.height > 320 )
			{
				return;
			}

			for ( int y = 0; y < mTexture.height; ++y )
			{
				for ( int x = 0; x < mTexture.width; ++x )
				{
					float alpha = mTexture.GetPixel( x, y ).a;

					// Opaque pixels are kept, and fully transparent ones take a neighbour's
					// colour. A partly transparent pixel ends the pass after the changes made so
					// far are applied.
					if ( alpha < 1 )
					{
						if ( alpha == 0 )
						{
							// 近傍のピクセルを参照し透明色になるようにする
							Color color = new Color(0,0,0,0);

							// This scans the 3x3 block around the pixel and takes the RGB of the
							// first fully opaque neighbour. Setting ax and ay to 2 leaves both
							// loops at once. Pixels already rewritten have alpha 0, so they are
							// never picked as sources.
							for ( int ax = -1; ax <= 1; ++ax )
							{
								for ( int ay = -1; ay <= 1; ++ay )
								{
									Color out_color = mTexture.GetPixel( x + ax, y + ay );

									if ( out_color.a == 1.0f )
									{
										color = out_color;
										ax = 2; ay = 2;
									}
								}
							}

							// With no opaque neighbour, the pixel becomes transparent black.
							// Either way it stays fully transparent and only its RGB changes, so
							// bilinear sampling at edges blends toward the neighbour's colour.
							color.a = 0;

							mTexture.SetPixel( x, y, color );
						}
						else
						{
							mTexture.Apply();
							return;
						}
					}
				}
			}
			// SetPixel changes only the CPU copy, and Apply uploads the changes to the GPU.
			mTexture.Apply();
		}

        /// <summary>
        /// 高さ取得
        /// </summary>
        public int getHeight()
        {
            return mHeight;
        }

        /// <summary>
        /// 幅取得
        /// </summary>
        public int getWidth()
        {
            return mWidth;
        }

        /// <summary>
        /// 画像取得
        /// </summary>
        public Texture2D getTexture()
        {
            return mTexture;
        }

        /// <summary>
        /// スプライト作成
        /// </summary>
        public Sprite createSprite(Vector2 pivot)
        {
            // The rect uses the size from the header, and the pivot is normalized; for example,
            // (0.5, 0.5) is the centre.
            return Sprite.Create(mTexture, new Rect(0, 0, mWidth, mHeight), pivot);
        }

        /// <summary>
        /// 並びに応じて内容で分割した画像設定
        /// </summary>
        public List<Sprite> createSprite( Vector2 offset, int num )
        {
            // offset is in pixels inside one frame, with y measured from the top. For example,
            // width 256, num 4, height 64 and offset (32, 48) give a pivot of (0.5, 0.25).
            var pivot = new Vector2( offset.x / ( (float)mWidth / num ) , 1.0f - offset.y / mHeight );

            var sprites = new List<Sprite>();

            // This is integer division: with width 250 and num 4, each frame is 62 pixels wide and
            // the last 2 columns are not used. A num of 0 throws here.
            int block_width = mWidth / num;

            for ( int i = 0; i < num; ++i )
            {
                // Pixels per unit is 1, so one texture pixel spans one world unit.
                var sprite = Sprite.Create( mTexture, new Rect( block_width * i, 0, block_width, mHeight ), pivot, 1.0f );

                sprites.Add( sprite );
            }

            return sprites;
        }

        /// <summary>
        /// 並びに応じて内容で分割した画像設定
        /// </summary>
        public List<Texture2D> createTexture( int num )
        {
            // The key pairs this instance with num, so different frame counts of the same image
            // are separate entries.
            return TextureListCache.load( new KeyValuePair<ImagePng, int>( this, num ) );
        }
    }
}
