// Stand-in for XNA 3.1: Microsoft.Xna.Framework.BoundingFrustum (a view * projection matrix and its six planes).
namespace Microsoft.Xna.Framework
{
    public class BoundingFrustum
    {
        readonly Plane[] planes = new Plane[6];

        public BoundingFrustum(Matrix value)
        {
            Vector4 c1 = new Vector4(value.M11, value.M21, value.M31, value.M41);
            Vector4 c2 = new Vector4(value.M12, value.M22, value.M32, value.M42);
            Vector4 c3 = new Vector4(value.M13, value.M23, value.M33, value.M43);
            Vector4 c4 = new Vector4(value.M14, value.M24, value.M34, value.M44);
            // Each plane's normal points inside: left, right, bottom, top, near (depth 0), far.
            planes[0] = Make(c4, c1, 1);
            planes[1] = Make(c4, c1, -1);
            planes[2] = Make(c4, c2, 1);
            planes[3] = Make(c4, c2, -1);
            planes[4] = Make(new Vector4(0, 0, 0, 0), c3, 1);
            planes[5] = Make(c4, c3, -1);
        }

        static Plane Make(Vector4 a, Vector4 b, float sign)
        {
            return new Plane(new Vector4(a.X + sign * b.X, a.Y + sign * b.Y, a.Z + sign * b.Z, a.W + sign * b.W));
        }

        /// <summary>False only when the box lies wholly outside one of the planes.</summary>
        public bool Intersects(BoundingBox box)
        {
            foreach (Plane plane in planes)
            {
                Vector3 farthest = new Vector3(
                    plane.Normal.X >= 0 ? box.Max.X : box.Min.X,
                    plane.Normal.Y >= 0 ? box.Max.Y : box.Min.Y,
                    plane.Normal.Z >= 0 ? box.Max.Z : box.Min.Z);
                if (plane.DotCoordinate(farthest) < 0)
                    return false;
            }
            return true;
        }
    }
}
