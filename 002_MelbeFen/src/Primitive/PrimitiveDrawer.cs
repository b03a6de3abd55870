/*
 * Static entry point for debug shapes: the Add methods queue shapes in the cube, sphere, line and
 * text drawers, and update shows them.
 */
using UnityEngine;

namespace MelbeFen.Primitive
{
    /// <summary>
    /// Debug shapes for this frame; update (once a frame, after everything has added its shapes)
    /// shows them through the pooled drawers.
    /// </summary>
    public static class PrimitiveDrawer
    {
        private static CubeDrawer sCube = new CubeDrawer();
        private static SphereDrawer sSphere = new SphereDrawer();
        private static LineDrawer sLine = new LineDrawer();
        private static TextDrawer sText = new TextDrawer();

        public static void AddText(Vector3 p, int font_size, Vector2 scale, string text, Color color)
        {
            sText.addText(p, font_size, scale, text, color);
        }

        public static void AddRect(Rect rect, Color color)
        {
            Vector2 p = rect.position;

            // The Rect's position is used as tl, and tr, bl and br follow by adding the width and
            // height.
            AddRect(new Vector3(p.x, p.y), new Vector3(p.x + rect.width, p.y), new Vector3(p.x, p.y + rect.height), new Vector3(p.x + rect.width, p.y + rect.height), color);
        }

        /// <summary>
        /// Draws only an outline, tl to tr to br to bl and back to tl, so the corners may also be
        /// those of a turned or sheared quad.
        /// </summary>
        public static void AddRect(Vector3 tl, Vector3 tr, Vector3 bl, Vector3 br, Color color)
        {
            AddLine(tl, tr, color);
            AddLine(tr, br, color);
            AddLine(br, bl, color);
            AddLine(bl, tl, color);
        }

        public static void AddSphere(Vector3 p, float radius, Color color)
        {
            sSphere.addSphere(p, radius, color);
        }

        public static void AddCube(Vector3 p, Vector3 size, Color color)
        {
            sCube.addCube(p, size, color);
        }

        public static void AddLine(Vector3 p0, Vector3 p1, Color color)
        {
            sLine.addLine(p0, p1, color);
        }

        /// <summary>
        /// Each drawer clears its queue after showing it, so a shape stays visible only while it is
        /// added again every frame.
        /// </summary>
        public static void update()
        {
            sCube.update();
            sSphere.update();
            sLine.update();
            sText.update();
        }
    }
}
