/*
 * Draws each queued line as a pooled cube lying along it; the base update turns each pair of
 * vertices into one cube through setPrimitive_.
 */
using UnityEngine;

namespace MelbeFen.Primitive
{
    /// <summary>
    /// Queues debug lines; each line uses two vertices and one pooled cube stretched between them,
    /// one screen pixel thick.
    /// </summary>
    class LineDrawer : DrawerBase
    {
        protected override void clear_()
        {
        }

        protected override int getVertexNum_()
        {
            return 2;
        }

        public void addLine(Vector3 p0, Vector3 p1, Color color)
        {
            mVertex.Add(p0);
            mVertex.Add(p1);
            // One colour per line, so mColor is indexed by the line (primitive) number, not by the
            // vertex.
            mColor.Add(color);
        }

        protected override void createPrimitive_()
        {
            GameObject obj = GameObject.CreatePrimitive(PrimitiveType.Cube);

            // HideAndDontSave keeps the pooled cubes out of the hierarchy and out of saved scenes.
            obj.hideFlags = HideFlags.HideAndDontSave;
            obj.name = "PrimitiveLine";
            obj.GetComponent<Renderer>().material = mMaterial;

            mPrimitive.Add(obj);
        }

        protected override void setPrimitive_(int primitive_idx, int vertex_idx)
        {
            GameObject obj = mPrimitive[primitive_idx];
            Vector3 p0 = mVertex[vertex_idx];
            Vector3 vec = mVertex[vertex_idx + 1] - p0;

            // The unit cube is stretched to the line's length along x; from (0,0) to (3,4) this
            // gives length 5.
            obj.transform.localScale = new Vector3(vec.magnitude, CameraSetting.Zoom, CameraSetting.Zoom);
            // The stretched x axis is turned onto the line: about 53.13 degrees for (3,4).
            obj.transform.rotation = Quaternion.AngleAxis(Mathf.Atan2(vec.y, vec.x) * Mathf.Rad2Deg, Vector3.forward);
            // Renderer.material gives each renderer its own copy of the shared material, so each
            // line keeps its own colour.
            obj.GetComponent<Renderer>().material.color = mColor[primitive_idx];
            // The cube is centred, so it sits at the midpoint: (1.5, 2) for the line above.
            obj.transform.position = p0 + vec * 0.5f;
        }
    }
}
