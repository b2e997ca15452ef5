// Stand-in for UnityEngine.Matrix4x4: affine/projective 4x4 matrices (column vectors, Unity's order), kept in a System.Numerics matrix.
using N = System.Numerics;

namespace UnityEngine
{
    public struct Matrix4x4
    {
        // System.Numerics uses row vectors, so this is the transpose of the Unity matrix.
        N.Matrix4x4 m;

        Matrix4x4(N.Matrix4x4 m) { this.m = m; }

        public static Matrix4x4 identity { get { return new Matrix4x4(N.Matrix4x4.Identity); } }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            return new Matrix4x4(N.Matrix4x4.CreateScale(s.x, s.y, s.z)
                * N.Matrix4x4.CreateFromQuaternion(new N.Quaternion(q.x, q.y, q.z, q.w))
                * N.Matrix4x4.CreateTranslation(pos.x, pos.y, pos.z));
        }

        public Matrix4x4 inverse
        {
            get { N.Matrix4x4 r; return new Matrix4x4(N.Matrix4x4.Invert(m, out r) ? r : default(N.Matrix4x4)); }
        }

        // Element at (row, column) of the Unity matrix.
        public float this[int row, int column]
        {
            get { return m[column, row]; }
            set { m[column, row] = value; }
        }

        public Vector3 MultiplyPoint(Vector3 p)
        {
            N.Vector4 r = N.Vector4.Transform(new N.Vector3(p.x, p.y, p.z), m);
            return new Vector3(r.X / r.W, r.Y / r.W, r.Z / r.W);
        }

        public Vector3 MultiplyPoint3x4(Vector3 p) { return From(N.Vector3.Transform(new N.Vector3(p.x, p.y, p.z), m)); }
        public Vector3 MultiplyVector(Vector3 v) { return From(N.Vector3.TransformNormal(new N.Vector3(v.x, v.y, v.z), m)); }

        static Vector3 From(N.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) { return new Matrix4x4(b.m * a.m); }
    }
}
