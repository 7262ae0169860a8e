// Stand-in for XNA 3.1: Microsoft.Xna.Framework.Graphics.Color (8 bits per channel).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public struct Color
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public Color(Vector3 vector)
            : this(vector.X, vector.Y, vector.Z, 1f)
        {
        }

        public Color(Vector4 vector)
            : this(vector.X, vector.Y, vector.Z, vector.W)
        {
        }

        Color(float r, float g, float b, float a)
        {
            R = ToByte(r);
            G = ToByte(g);
            B = ToByte(b);
            A = ToByte(a);
        }

        static byte ToByte(float value)
        {
            return (byte)Math.Round(MathHelper.Clamp(value, 0f, 1f) * 255f);
        }

        public static Color Black { get { return new Color(0, 0, 0, 255); } }
        public static Color White { get { return new Color(255, 255, 255, 255); } }
        public static Color Gold { get { return new Color(255, 215, 0, 255); } }
        public static Color CornflowerBlue { get { return new Color(100, 149, 237, 255); } }

        public Vector3 ToVector3()
        {
            return new Vector3(R / 255f, G / 255f, B / 255f);
        }

        public override string ToString() { return string.Format("{{R:{0} G:{1} B:{2} A:{3}}}", R, G, B, A); }
    }
}
