// Stands in for UnityEngine.Matrix4x4 (mRowColumn fields; column vectors).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's struct also has a constructor taking four Vector4 columns, == and != operators,
    /// GetColumn, GetRow, SetRow, transpose and determinant. None of these is defined in this stub.
    /// </summary>
    [Serializable]
    public struct Matrix4x4
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public float this[int row, int column]
        {
            get { return this[row + column * 4]; }
            set { this[row + column * 4] = value; }
        }

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
                    case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
                    case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
                    case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
                    case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
                    case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
                    case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
        }

        public static Matrix4x4 zero { get { return new Matrix4x4(); } }

        public static Matrix4x4 identity
        {
            get { return new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f }; }
        }

        public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            Matrix4x4 lResult = new Matrix4x4();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    lResult[r, c] = lhs[r, 0] * rhs[0, c] + lhs[r, 1] * rhs[1, c] + lhs[r, 2] * rhs[2, c] + lhs[r, 3] * rhs[3, c];
            return lResult;
        }

        public static Vector4 operator *(Matrix4x4 lhs, Vector4 v)
        {
            return new Vector4(
                lhs.m00 * v.x + lhs.m01 * v.y + lhs.m02 * v.z + lhs.m03 * v.w,
                lhs.m10 * v.x + lhs.m11 * v.y + lhs.m12 * v.z + lhs.m13 * v.w,
                lhs.m20 * v.x + lhs.m21 * v.y + lhs.m22 * v.z + lhs.m23 * v.w,
                lhs.m30 * v.x + lhs.m31 * v.y + lhs.m32 * v.z + lhs.m33 * v.w);
        }

        /// <summary>
        /// Unity also offers MultiplyPoint, which divides by the projected w, and MultiplyVector,
        /// which ignores translation. Only this affine form is defined here.
        /// </summary>
        public Vector3 MultiplyPoint3x4(Vector3 point)
        {
            return new Vector3(
                m00 * point.x + m01 * point.y + m02 * point.z + m03,
                m10 * point.x + m11 * point.y + m12 * point.z + m13,
                m20 * point.x + m21 * point.y + m22 * point.z + m23);
        }

        public void SetColumn(int index, Vector4 column)
        {
            this[0, index] = column.x; this[1, index] = column.y; this[2, index] = column.z; this[3, index] = column.w;
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 lRight = q * Vector3.right * s.x, lUp = q * Vector3.up * s.y, lForward = q * Vector3.forward * s.z;
            Matrix4x4 lResult = identity;
            lResult.SetColumn(0, new Vector4(lRight.x, lRight.y, lRight.z, 0f));
            lResult.SetColumn(1, new Vector4(lUp.x, lUp.y, lUp.z, 0f));
            lResult.SetColumn(2, new Vector4(lForward.x, lForward.y, lForward.z, 0f));
            lResult.SetColumn(3, new Vector4(pos.x, pos.y, pos.z, 1f));
            return lResult;
        }

        public static Matrix4x4 Translate(Vector3 vector) { return TRS(vector, Quaternion.identity, Vector3.one); }
        public static Matrix4x4 Rotate(Quaternion q) { return TRS(Vector3.zero, q, Vector3.one); }
        public static Matrix4x4 Scale(Vector3 vector) { return TRS(Vector3.zero, Quaternion.identity, vector); }

        // Gauss-Jordan elimination; zero when singular.
        public Matrix4x4 inverse
        {
            get
            {
                double[,] lA = new double[4, 8];
                for (int r = 0; r < 4; r++)
                {
                    for (int c = 0; c < 4; c++)
                        lA[r, c] = this[r, c];
                    lA[r, r + 4] = 1.0;
                }
                for (int c = 0; c < 4; c++)
                {
                    int lPivot = c;
                    for (int r = c + 1; r < 4; r++)
                        if (Math.Abs(lA[r, c]) > Math.Abs(lA[lPivot, c]))
                            lPivot = r;
                    if (Math.Abs(lA[lPivot, c]) < 1e-12)
                        return zero;
                    for (int k = 0; k < 8; k++)
                    {
                        double lSwap = lA[c, k];
                        lA[c, k] = lA[lPivot, k];
                        lA[lPivot, k] = lSwap;
                    }
                    double lDiv = lA[c, c];
                    for (int k = 0; k < 8; k++)
                        lA[c, k] /= lDiv;
                    for (int r = 0; r < 4; r++)
                    {
                        if (r == c)
                            continue;
                        double lFactor = lA[r, c];
                        for (int k = 0; k < 8; k++)
                            lA[r, k] -= lFactor * lA[c, k];
                    }
                }
                Matrix4x4 lResult = new Matrix4x4();
                for (int r = 0; r < 4; r++)
                    for (int c = 0; c < 4; c++)
                        lResult[r, c] = (float)lA[r, c + 4];
                return lResult;
            }
        }
    }
}
