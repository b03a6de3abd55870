using System.Collections.Generic;

namespace MelbeFen.Graphic
{
    /// <summary>
    /// Loads each image path once; clear drops it so the next load reads the file again.
    /// </summary>
    static class ImagePngCache
    {
        private static Dictionary<string, ImagePng> sImage = new Dictionary<string, ImagePng>();

        public static ImagePng load(string path)
        {
            ImagePng image;

            if (!sImage.TryGetValue(path, out image))
            {
                image = new ImagePng();
                image.load(path);
                sImage.Add(path, image);
            }

            return image;
        }

        public static void clear(string path)
        {
            sImage.Remove(path);
        }
    }
}
