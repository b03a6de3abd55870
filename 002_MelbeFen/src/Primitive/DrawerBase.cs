using UnityEngine;
using System.Collections.Generic;

namespace MelbeFen.Primitive
{
    /// <summary>
    /// Collects one frame's vertices and colours; update shows one pooled primitive per
    /// getVertexNum_() vertices, creating only those the pool lacks, and hides the rest.
    /// </summary>
    abstract class DrawerBase
    {
        protected List<Vector3> mVertex = new List<Vector3>();
        protected List<Color> mColor = new List<Color>();
        protected List<GameObject> mPrimitive = new List<GameObject>();
        protected Material mMaterial = new Material(Shader.Find("Sprites/Default"));

        protected abstract void clear_();
        protected abstract int getVertexNum_();
        protected abstract void createPrimitive_();
        protected abstract void setPrimitive_(int primitive_idx, int vertex_idx);

        public void update()
        {
            int num = mVertex.Count / getVertexNum_();

            // Pooled objects destroyed from outside are made again.
            mPrimitive.RemoveAll(obj => obj == null);

            while (mPrimitive.Count < num)
            {
                createPrimitive_();
            }

            for (int i = 0; i < mPrimitive.Count; ++i)
            {
                mPrimitive[i].SetActive(i < num);

                if (i < num)
                {
                    setPrimitive_(i, i * getVertexNum_());
                }
            }

            mVertex.Clear();
            mColor.Clear();
            clear_();
        }
    }
}
