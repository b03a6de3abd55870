using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.Graphic
{
    /// <summary>
    /// Keeps the frames cut from an image: num equal blocks side by side, each its own texture.
    /// </summary>
    static class TextureListCache
    {
        private static Dictionary<KeyValuePair<ImagePng, int>, List<Texture2D>> sTexture = new Dictionary<KeyValuePair<ImagePng, int>, List<Texture2D>>();

        public static List<Texture2D> load(KeyValuePair<ImagePng, int> key)
        {
            List<Texture2D> list;

            if (!sTexture.TryGetValue(key, out list))
            {
                Texture2D src = key.Key.getTexture();
                // As in ImagePng.createSprite, leftover columns past num blocks are not used.
                int block_width = key.Key.getWidth() / key.Value;
                int height = key.Key.getHeight();

                list = new List<Texture2D>();

                for (int i = 0; i < key.Value; ++i)
                {
                    Texture2D frame = new Texture2D(block_width, height);

                    for (int y = 0; y < height; ++y)
                    {
                        for (int x = 0; x < block_width; ++x)
                        {
                            frame.SetPixel(x, y, src.GetPixel(block_width * i + x, y));
                        }
                    }
                    frame.filterMode = src.filterMode;
                    frame.Apply();

                    list.Add(frame);
                }

                sTexture.Add(key, list);
            }

            return list;
        }
    }
}
