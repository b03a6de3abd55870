/*
 * Draws each queued sphere as one pooled Sphere primitive; addSphere keeps a vertex, colour and
 * radius per sphere at the same index.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MelbeFen.Primitive
{
    /// <summary>
    /// Queues debug spheres; each sphere uses one vertex and one pooled Sphere primitive.
    /// </summary>
    class SphereDrawer : DrawerBase
    {
        /// <summary>
        /// Radius per sphere, in step with mVertex and mColor.
        /// </summary>
        List<float> mRadius = new List<float>();

        protected override void clear_()
        {
            // Cleared with the base's lists so that the three lists keep the same indexes next
            // frame.
            mRadius.Clear();
        }

        protected override int getVertexNum_()
        {
            return 1;
        }

        public void addSphere(Vector3 p, float radius, Color color)
        {
            mVertex.Add(p);
            mColor.Add(color);
            mRadius.Add(radius);
        }

        protected override void createPrimitive_()
        {
            GameObject obj = GameObject.CreatePrimitive(PrimitiveType.Sphere);

            obj.hideFlags = HideFlags.HideAndDontSave;
            obj.name = "PrimitiveSphere";
            obj.GetComponent<Renderer>().material = mMaterial;

            mPrimitive.Add(obj);
        }

        protected override void setPrimitive_(int primitive_idx, int vertex_idx)
        {
            GameObject obj = mPrimitive[primitive_idx];

            // The primitive sphere has diameter 1.
            obj.transform.localScale = Vector3.one * (mRadius[primitive_idx] * 2.0f);
            // Each renderer gets its own material copy, so each sphere keeps its own colour.
            obj.GetComponent<Renderer>().material.color = mColor[primitive_idx];
            // With one vertex per sphere, vertex_idx equals primitive_idx; a radius of 3 gave a
            // scale of 6 above.
            obj.transform.position = mVertex[vertex_idx];
        }
    }
}
