// Stand-in for XNA 3.1: Microsoft.Xna.Framework.Quaternion.
using System;

namespace Microsoft.Xna.Framework
{
    public struct Quaternion
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Quaternion(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        /// <summary>The rotation of a pure rotation matrix, by the trace method.</summary>
        public static Quaternion CreateFromRotationMatrix(Matrix m)
        {
            float trace = m.M11 + m.M22 + m.M33;
            if (trace > 0f)
            {
                float s = (float)Math.Sqrt(trace + 1f);
                float h = 0.5f / s;
                return new Quaternion((m.M23 - m.M32) * h, (m.M31 - m.M13) * h, (m.M12 - m.M21) * h, s * 0.5f);
            }
            if (m.M11 >= m.M22 && m.M11 >= m.M33)
            {
                float s = (float)Math.Sqrt(1f + m.M11 - m.M22 - m.M33);
                float h = 0.5f / s;
                return new Quaternion(0.5f * s, (m.M12 + m.M21) * h, (m.M13 + m.M31) * h, (m.M23 - m.M32) * h);
            }
            if (m.M22 > m.M33)
            {
                float s = (float)Math.Sqrt(1f + m.M22 - m.M11 - m.M33);
                float h = 0.5f / s;
                return new Quaternion((m.M21 + m.M12) * h, 0.5f * s, (m.M32 + m.M23) * h, (m.M31 - m.M13) * h);
            }
            float t = (float)Math.Sqrt(1f + m.M33 - m.M11 - m.M22);
            float g = 0.5f / t;
            return new Quaternion((m.M31 + m.M13) * g, (m.M32 + m.M23) * g, 0.5f * t, (m.M12 - m.M21) * g);
        }
    }
}
