/*
 * Draws queued text as hidden TextMesh objects. addText records an entry, createPrimitive_ builds
 * one object with the built-in Arial font, and setPrimitive_ copies an entry's text, size, scale,
 * color and position onto an object.
 */
using UnityEngine;
using System.Collections.Generic;
using MelbeFen.Basis;

namespace MelbeFen.Primitive
{
    class TextDrawer : DrawerBase
    {
        List<string> mText = new List<string>();
        List<int> mSize = new List<int>();
        List<Vector2> mScale = new List<Vector2>();

        protected override void clear_()
        {
            mText.Clear();
            mSize.Clear();
            mScale.Clear();
        }

        protected override int getVertexNum_()
        {
            return 1;
        }

        /// <summary>
        /// All five lists must grow together, because the same index reads them back.
        /// </summary>
        public void addText(Vector3 p, int font_size, Vector2 scale, string text, Color color)
        {
            mVertex.Add(p);
            mColor.Add(color);
            mText.Add(text);
            mSize.Add(font_size);
            mScale.Add(scale);
        }

        protected override void createPrimitive_()
        {
            GameObject obj = new GameObject("PrimitiveText");

            // Kept out of the scene hierarchy and out of saves, so a scene change never unloads
            // them.
            obj.hideFlags = HideFlags.HideAndDontSave;

            TextMesh text_mesh = obj.AddComponent<TextMesh>();
            text_mesh.font = Resources.GetBuiltinResource<Font>("Arial.ttf");

            // The renderer has to use the font's own material, which holds the glyph texture the
            // text mesh samples.
            obj.GetComponent<MeshRenderer>().material = text_mesh.font.material;

            mPrimitive.Add(obj);
        }

        protected override void setPrimitive_(int primitive_idx, int vertex_idx)
        {
            Color color = mColor[primitive_idx];

            GameObject obj = mPrimitive[primitive_idx];

            string text = mText[primitive_idx];
            int size = mSize[primitive_idx];
            Vector2 scale=mScale[primitive_idx];
            // z is fixed at 1 so only the given x and y scale the text.
            obj.transform.localScale = new Vector3(scale.x, scale.y, 1);
            obj.GetComponent<TextMesh>().text = text;
            obj.GetComponent<TextMesh>().fontSize = size;
            // Reading Renderer.material gives this object its own material copy, so tinting one
            // text leaves others on the same font material alone.
            obj.GetComponent<Renderer>().material.color = color;

            obj.transform.position = mVertex[vertex_idx];
        }
    }
}
