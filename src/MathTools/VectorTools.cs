using System;
using Microsoft.Xna.Framework;

namespace MathTools
{
    public static class VectorTools
    {
        public static void Initialize()
        {
        }

        /// <summary>
        /// The rotation that turns a sprite facing +X to point along v (y grows downward).
        /// </summary>
        public static float GetAngleFromVector(Vector2 v)
        {
            return (float)Math.Atan2(v.Y, v.X);
        }
    }
}
