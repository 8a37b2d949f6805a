/*
 * Plain value structs that carry a rectangle and an s, i, j, k rotation, with conversions from and
 * to Unity types.
 */
using UnityEngine;

namespace solvodex
{
    public struct solvodexRect
    {
        public solvodexRect(Rect rect)
        {
            // Width and height map to w and h.
            this.x = rect.x;
            this.y = rect.y;
            this.w = rect.width;
            this.h = rect.height;
        }

        public float x;
        public float y;
        public float w;
        public float h;
    }

    public struct solvodexQuarterion
    {
        public float s;
        public float i;
        public float j;
        public float k;
        public Quaternion ToQuaternion()
        {
            // Negates the vector part, giving the conjugate rotation in Unity's x, y, z, w order.
            return new Quaternion(-i, -j, -k, s);
        }
    }
}
