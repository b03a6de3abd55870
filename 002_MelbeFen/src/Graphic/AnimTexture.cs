using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.Graphic
{
    /// <summary>
    /// The frames of an image cut into num blocks side by side, with a centre in pixels from the
    /// top-left of a frame.
    /// </summary>
    public class AnimTexture
    {
        private List<Texture2D> mImage;
        private float mBlockWidth;
        private float mHeight;

        public Vector2 Center { get; set; }

        public AnimTexture(string path, int num, Vector2 center)
        {
            ImagePng image = ImagePngCache.load(path);

            mImage = image.createTexture(num);
            mBlockWidth = (float)image.getWidth() / num;
            mHeight = image.getHeight();
            Center = center;
        }

        /// <summary>
        /// Normalised pivot as ImagePng.createSprite computes it: y counts up from the bottom.
        /// </summary>
        public Vector2 getPivot()
        {
            return new Vector2(Center.x / mBlockWidth, 1.0f - Center.y / mHeight);
        }

        /// <summary>
        /// Frame (int)t; past the last frame it wraps to the first.
        /// </summary>
        public Texture2D getImage(float t)
        {
            return mImage[(int)t % mImage.Count];
        }
    }
}
