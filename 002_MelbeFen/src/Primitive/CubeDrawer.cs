/*
 * Draws queued cubes as hidden Unity cube primitives. addCube records position, size and color,
 * createPrimitive_ makes one cube object, and setPrimitive_ applies a queued entry to an object.
 */
using UnityEngine;
using System.Collections.Generic;
using MelbeFen.Basis;

namespace MelbeFen.Primitive
{
    class CubeDrawer : DrawerBase
    {
        List<Vector3> mSize = new List<Vector3>();

        protected override void clear_()
        {
            mSize.Clear();
        }

        /// <summary>
        /// Matches addCube, which adds one vertex for each cube.
        /// </summary>
        protected override int getVertexNum_()
        {
            return 1;
        }

        public void addCube(Vector3 p, Vector3 size, Color color)
        {
            mVertex.Add(p);
            mColor.Add(color);
            mSize.Add(size);
        }

        protected override void createPrimitive_()
        {
            GameObject obj = GameObject.CreatePrimitive(PrimitiveType.Cube);

            obj.hideFlags = HideFlags.HideAndDontSave;

            obj.name = "PrimitiveCube";
            obj.GetComponent<Renderer>().material = mMaterial;

            mPrimitive.Add(obj);
        }

        protected override void setPrimitive_(int primitive_idx, int vertex_idx)
        {
            Color color = mColor[primitive_idx];
            GameObject obj = mPrimitive[primitive_idx];
            obj.transform.localScale = mSize[primitive_idx];
            // Renderer.material returns this object's own material instance, so each cube's color
            // stays apart from the shared mMaterial.
            obj.GetComponent<Renderer>().material.color = color;
            obj.transform.position = mVertex[vertex_idx];
        }
    }
}
