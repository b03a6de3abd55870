/*
 * Collects textures in a static list. The first addTexture creates a GameObject whose OnGUI draws
 * every texture added so far as a column of 64-pixel boxes in a window at the screen's top-right.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.Graphic
{
    /// <summary>
    /// Keeps the textures it is given and shows them in a debug window.
    /// </summary>
    public static class TextureVisualizer
    {
        private const int cSize = 64;

        private static List<Texture> sTexture = new List<Texture>();
        private static Window sWindow;

        public static void addTexture(Texture texture)
        {
            sTexture.Add(texture);

            if (sWindow == null)
            {
                sWindow = new GameObject("TextureVisualizer").AddComponent<Window>();
            }
        }

        class Window : MonoBehaviour
        {
            void OnGUI()
            {
                // The height grows by one box plus a 4-pixel gap per texture: 3 textures give 24 +
                // 68 * 3 = 228.
                GUI.Window(0x545856, new Rect(Screen.width - cSize - 16, 0, cSize + 16, 24 + (cSize + 4) * sTexture.Count), draw_, "Texture");
            }

            void draw_(int id)
            {
                for (int i = 0; i < sTexture.Count; ++i)
                {
                    GUI.Box(new Rect(8, 20 + (cSize + 4) * i, cSize, cSize), sTexture[i]);
                }
            }
        }
    }
}
