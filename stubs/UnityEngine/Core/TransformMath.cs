// Part of the Unity engine stand-in: the vector and quaternion arithmetic the Transform needs
// (Unity's conventions: Euler angles in degrees, applied Z, then X, then Y).
using System;

namespace UnityEngine
{
    internal static class TransformMath
    {
        public static Quaternion Identity
        {
            get { return Make(0f, 0f, 0f, 1f); }
        }

        public static Quaternion Make(float x, float y, float z, float w)
        {
            Quaternion q = new Quaternion();
            q.x = x;
            q.y = y;
            q.z = z;
            q.w = w;
            return q;
        }

        public static Vector3 Add(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 Subtract(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        public static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(SafeDivide(a.x, b.x), SafeDivide(a.y, b.y), SafeDivide(a.z, b.z));
        }

        private static float SafeDivide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public static Quaternion Normalize(Quaternion q)
        {
            float length = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            if (length < 1e-12f)
            {
                return Identity;
            }
            return Make(q.x / length, q.y / length, q.z / length, q.w / length);
        }

        public static Quaternion Multiply(Quaternion a, Quaternion b)
        {
            return Make(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Quaternion Inverse(Quaternion q)
        {
            return Make(-q.x, -q.y, -q.z, q.w);
        }

        public static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            // v' = v + 2w(u x v) + 2(u x (u x v)), u = (x, y, z)
            float cx = q.y * v.z - q.z * v.y;
            float cy = q.z * v.x - q.x * v.z;
            float cz = q.x * v.y - q.y * v.x;
            float ccx = q.y * cz - q.z * cy;
            float ccy = q.z * cx - q.x * cz;
            float ccz = q.x * cy - q.y * cx;
            return new Vector3(v.x + 2f * (q.w * cx + ccx), v.y + 2f * (q.w * cy + ccy), v.z + 2f * (q.w * cz + ccz));
        }

        public static Quaternion FromEuler(Vector3 degrees)
        {
            double toRad = Math.PI / 180.0 / 2.0;
            double x = degrees.x * toRad, y = degrees.y * toRad, z = degrees.z * toRad;
            Quaternion qx = Make((float)Math.Sin(x), 0f, 0f, (float)Math.Cos(x));
            Quaternion qy = Make(0f, (float)Math.Sin(y), 0f, (float)Math.Cos(y));
            Quaternion qz = Make(0f, 0f, (float)Math.Sin(z), (float)Math.Cos(z));
            return Multiply(Multiply(qy, qx), qz);
        }

        public static Vector3 ToEuler(Quaternion q)
        {
            double x = q.x, y = q.y, z = q.z, w = q.w;
            double sinX = 2.0 * (w * x - y * z);
            double ex, ey, ez;
            if (Math.Abs(sinX) < 0.999999)
            {
                ex = Math.Asin(sinX);
                ey = Math.Atan2(2.0 * (x * z + w * y), 1.0 - 2.0 * (x * x + y * y));
                ez = Math.Atan2(2.0 * (x * y + w * z), 1.0 - 2.0 * (x * x + z * z));
            }
            else
            {
                ex = Math.Sign(sinX) * Math.PI / 2.0;
                ey = Math.Atan2(-2.0 * (x * z - w * y), 1.0 - 2.0 * (y * y + z * z));
                ez = 0.0;
            }
            return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
        }

        private static float Degrees(double radians)
        {
            double d = radians * 180.0 / Math.PI;
            d %= 360.0;
            if (d < 0.0)
            {
                d += 360.0;
            }
            if (d > 359.9999)
            {
                d = 0.0;
            }
            return (float)d;
        }
    }
}
