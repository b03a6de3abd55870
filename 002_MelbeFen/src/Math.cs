using UnityEngine;

namespace MelbeFen
{
    /// <summary>
    /// Vector helpers. Directions are in degrees, counter-clockwise from +x, y up.
    /// </summary>
    public static class Math
    {
        public static Vector2 mul(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x * b.x, a.y * b.y);
        }

        public static float dotProduct(Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        public static float lengthdir_x(float len, float dir)
        {
            return len * Mathf.Cos(dir * Mathf.Deg2Rad);
        }

        public static float lengthdir_y(float len, float dir)
        {
            return len * Mathf.Sin(dir * Mathf.Deg2Rad);
        }

        public static float point_direction(Vector2 from, Vector2 to)
        {
            return Mathf.Atan2(to.y - from.y, to.x - from.x) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Crossing point (x, y) of the line through a1, a2 and the line through b1, b2.
        /// Parallel lines leave cross as it is and return false.
        /// </summary>
        public static bool getCrossPoint(ref Vector3 cross, Vector3 a1, Vector3 a2, Vector3 b1, Vector3 b2)
        {
            Vector3 da = a2 - a1;
            Vector3 db = b2 - b1;
            float denom = da.x * db.y - da.y * db.x;
            if (denom == 0.0f)
            {
                return false;
            }
            float t = ((b1.x - a1.x) * db.y - (b1.y - a1.y) * db.x) / denom;
            cross = new Vector3(a1.x + da.x * t, a1.y + da.y * t, cross.z);
            return true;
        }
    }
}
