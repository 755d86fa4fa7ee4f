// Stand-in for part of the Unity engine's math types (Matrix4x4), written for this project.
// Column vectors: a point p maps to M * p; projections follow the OpenGL clip-space convention.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Matrix4x4
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public float this[int row, int column]
        {
            get
            {
                if (row < 0 || row > 3 || column < 0 || column > 3) throw new IndexOutOfRangeException("Invalid matrix index!");
                switch (row + column * 4)
                {
                    case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
                    case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
                    case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
                    case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
                }
                throw new IndexOutOfRangeException("Invalid matrix index!");
            }
            set
            {
                if (row < 0 || row > 3 || column < 0 || column > 3) throw new IndexOutOfRangeException("Invalid matrix index!");
                switch (row + column * 4)
                {
                    case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
                    case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
                    case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
                    case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
                }
            }
        }

        public static Matrix4x4 zero { get { return new Matrix4x4(); } }

        public static Matrix4x4 identity
        {
            get
            {
                Matrix4x4 m = new Matrix4x4();
                m.m00 = 1f; m.m11 = 1f; m.m22 = 1f; m.m33 = 1f;
                return m;
            }
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Quaternion n = q;
            float len = (float)Math.Sqrt(Quaternion.Dot(n, n));
            if (len > Mathf.Epsilon) n = new Quaternion(n.x / len, n.y / len, n.z / len, n.w / len);
            float xx = n.x * n.x, yy = n.y * n.y, zz = n.z * n.z;
            float xy = n.x * n.y, xz = n.x * n.z, yz = n.y * n.z;
            float wx = n.w * n.x, wy = n.w * n.y, wz = n.w * n.z;
            Matrix4x4 m = new Matrix4x4();
            m.m00 = (1f - 2f * (yy + zz)) * s.x; m.m01 = 2f * (xy - wz) * s.y; m.m02 = 2f * (xz + wy) * s.z; m.m03 = pos.x;
            m.m10 = 2f * (xy + wz) * s.x; m.m11 = (1f - 2f * (xx + zz)) * s.y; m.m12 = 2f * (yz - wx) * s.z; m.m13 = pos.y;
            m.m20 = 2f * (xz - wy) * s.x; m.m21 = 2f * (yz + wx) * s.y; m.m22 = (1f - 2f * (xx + yy)) * s.z; m.m23 = pos.z;
            m.m33 = 1f;
            return m;
        }

        public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
        {
            float f = 1f / (float)Math.Tan(fov * Mathf.Deg2Rad * 0.5f);
            float d = zNear - zFar;
            Matrix4x4 m = new Matrix4x4();
            m.m00 = f / aspect;
            m.m11 = f;
            m.m22 = (zFar + zNear) / d;
            m.m23 = 2f * zFar * zNear / d;
            m.m32 = -1f;
            return m;
        }

        public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
        {
            Matrix4x4 m = identity;
            m.m00 = 2f / (right - left);
            m.m03 = -(right + left) / (right - left);
            m.m11 = 2f / (top - bottom);
            m.m13 = -(top + bottom) / (top - bottom);
            m.m22 = -2f / (zFar - zNear);
            m.m23 = -(zFar + zNear) / (zFar - zNear);
            return m;
        }

        public Matrix4x4 inverse { get { return Inverse(this); } }

        public static Matrix4x4 Inverse(Matrix4x4 m)
        {
            float[] a = new float[16];
            for (int i = 0; i < 16; i++) a[i] = m[i % 4, i / 4];
            // Gauss-Jordan elimination with partial pivoting on [a | I]; a is indexed [row + col * 4].
            float[] inv = new float[16];
            for (int i = 0; i < 4; i++) inv[i + i * 4] = 1f;
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++)
                    if (Math.Abs(a[r + c * 4]) > Math.Abs(a[p + c * 4])) p = r;
                if (Math.Abs(a[p + c * 4]) < 1e-30f) return zero;
                if (p != c)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        float t = a[c + k * 4]; a[c + k * 4] = a[p + k * 4]; a[p + k * 4] = t;
                        t = inv[c + k * 4]; inv[c + k * 4] = inv[p + k * 4]; inv[p + k * 4] = t;
                    }
                }
                float piv = a[c + c * 4];
                for (int k = 0; k < 4; k++) { a[c + k * 4] /= piv; inv[c + k * 4] /= piv; }
                for (int r = 0; r < 4; r++)
                {
                    if (r == c) continue;
                    float f = a[r + c * 4];
                    if (f == 0f) continue;
                    for (int k = 0; k < 4; k++) { a[r + k * 4] -= f * a[c + k * 4]; inv[r + k * 4] -= f * inv[c + k * 4]; }
                }
            }
            Matrix4x4 res = new Matrix4x4();
            for (int i = 0; i < 16; i++) res[i % 4, i / 4] = inv[i];
            return res;
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 r = new Matrix4x4();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
            return r;
        }

        public static Vector4 operator *(Matrix4x4 m, Vector4 v)
        {
            return new Vector4(
                m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03 * v.w,
                m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13 * v.w,
                m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23 * v.w,
                m.m30 * v.x + m.m31 * v.y + m.m32 * v.z + m.m33 * v.w);
        }

        public Vector3 MultiplyPoint(Vector3 p)
        {
            Vector4 r = this * new Vector4(p.x, p.y, p.z, 1f);
            float w = r.w == 0f ? 1f : 1f / r.w;
            return new Vector3(r.x * w, r.y * w, r.z * w);
        }

        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            return new Vector3(
                m00 * p.x + m01 * p.y + m02 * p.z + m03,
                m10 * p.x + m11 * p.y + m12 * p.z + m13,
                m20 * p.x + m21 * p.y + m22 * p.z + m23);
        }

        public Vector3 MultiplyVector(Vector3 v)
        {
            return new Vector3(
                m00 * v.x + m01 * v.y + m02 * v.z,
                m10 * v.x + m11 * v.y + m12 * v.z,
                m20 * v.x + m21 * v.y + m22 * v.z);
        }

        public static bool operator ==(Matrix4x4 a, Matrix4x4 b)
        {
            for (int i = 0; i < 16; i++) if (a[i % 4, i / 4] != b[i % 4, i / 4]) return false;
            return true;
        }

        public static bool operator !=(Matrix4x4 a, Matrix4x4 b) { return !(a == b); }

        public override bool Equals(object other) { return other is Matrix4x4 && this == (Matrix4x4)other; }

        public override int GetHashCode()
        {
            int h = 17;
            for (int i = 0; i < 16; i++) h = h * 31 + this[i % 4, i / 4].GetHashCode();
            return h;
        }
    }
}
