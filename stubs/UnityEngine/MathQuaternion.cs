// Stand-in for Unity's Quaternion: rotations with Unity's Euler convention (Z, then X, then Y) and degrees.
namespace UnityEngine
{
    public struct Quaternion
    {
        // Dot products above 1 - this count as the same rotation (same as Unity's).
        private const float DotEpsilon = 0.000001f;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>
        /// Rotation of z degrees around Z, then x degrees around X, then y degrees around Y
        /// (so q = qY * qX * qZ).
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * Mathf.Deg2Rad * 0.5;
            double hy = y * Mathf.Deg2Rad * 0.5;
            double hz = z * Mathf.Deg2Rad * 0.5;
            double sx = System.Math.Sin(hx), cx = System.Math.Cos(hx);
            double sy = System.Math.Sin(hy), cy = System.Math.Cos(hy);
            double sz = System.Math.Sin(hz), cz = System.Math.Cos(hz);

            // qY * qX * qZ expanded.
            double qw = cy * cx * cz + sy * sx * sz;
            double qx = cy * sx * cz + sy * cx * sz;
            double qy = sy * cx * cz - cy * sx * sz;
            double qz = cy * cx * sz - sy * sx * cz;
            return new Quaternion((float)qx, (float)qy, (float)qz, (float)qw);
        }

        /// <summary>Euler angles in degrees, each in [0, 360); setting replaces the rotation with Euler(value).</summary>
        public Vector3 eulerAngles
        {
            get
            {
                double qx = x, qy = y, qz = z, qw = w;
                double n = qx * qx + qy * qy + qz * qz + qw * qw;
                if (n > 0.0 && System.Math.Abs(n - 1.0) > 1e-12)
                {
                    double inv = 1.0 / System.Math.Sqrt(n);
                    qx *= inv; qy *= inv; qz *= inv; qw *= inv;
                }

                // Rotation-matrix entries needed for R = Ry * Rx * Rz.
                double r02 = 2.0 * (qx * qz + qw * qy);
                double r12 = 2.0 * (qy * qz - qw * qx);
                double r22 = 1.0 - 2.0 * (qx * qx + qy * qy);
                double r10 = 2.0 * (qx * qy + qw * qz);
                double r11 = 1.0 - 2.0 * (qx * qx + qz * qz);
                double r00 = 1.0 - 2.0 * (qy * qy + qz * qz);
                double r20 = 2.0 * (qx * qz - qw * qy);

                double sinX = -r12;
                if (sinX > 1.0) sinX = 1.0;
                if (sinX < -1.0) sinX = -1.0;
                double ex = System.Math.Asin(sinX);
                double ey, ez;
                if (System.Math.Abs(sinX) < 0.9999999)
                {
                    ey = System.Math.Atan2(r02, r22);
                    ez = System.Math.Atan2(r10, r11);
                }
                else
                {
                    // Gimbal lock: only y -/+ z is determined; put it all into y.
                    ez = 0.0;
                    ey = System.Math.Atan2(-r20, r00);
                }

                const double toDeg = 180.0 / System.Math.PI;
                return new Vector3(WrapDegrees(ex * toDeg), WrapDegrees(ey * toDeg), WrapDegrees(ez * toDeg));
            }
            set
            {
                this = Euler(value.x, value.y, value.z);
            }
        }

        private static float WrapDegrees(double degrees)
        {
            float a = (float)(degrees % 360.0);
            if (a < 0f) a += 360f;
            if (a >= 360f) a -= 360f;
            return a + 0f; // turns -0 into +0
        }

        /// <summary>Rotation of angle degrees around axis; identity for a zero axis.</summary>
        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double len = System.Math.Sqrt((double)axis.x * axis.x + (double)axis.y * axis.y + (double)axis.z * axis.z);
            if (len < 1e-9)
                return identity;
            double half = angle * Mathf.Deg2Rad * 0.5;
            double s = System.Math.Sin(half) / len;
            return new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)System.Math.Cos(half));
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            float n = rotation.x * rotation.x + rotation.y * rotation.y + rotation.z * rotation.z + rotation.w * rotation.w;
            if (n <= 0f)
                return identity;
            float inv = 1f / n;
            return new Quaternion(-rotation.x * inv, -rotation.y * inv, -rotation.z * inv, rotation.w * inv);
        }

        private static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        /// <summary>Rotation whose forward (Z) axis points along forward and whose up is as close to upwards as possible.</summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            double fx = forward.x, fy = forward.y, fz = forward.z;
            double fl = System.Math.Sqrt(fx * fx + fy * fy + fz * fz);
            // A zero forward vector silently gives identity here. Unity also returns identity but
            // logs that the look rotation viewing vector is zero.
            if (fl < 1e-9)
                return identity;
            fx /= fl; fy /= fl; fz /= fl;

            // right = normalize(cross(up, forward))
            double rx = upwards.y * fz - upwards.z * fy;
            double ry = upwards.z * fx - upwards.x * fz;
            double rz = upwards.x * fy - upwards.y * fx;
            double rl = System.Math.Sqrt(rx * rx + ry * ry + rz * rz);
            if (rl < 1e-9)
                return FromForward(fx, fy, fz);
            rx /= rl; ry /= rl; rz /= rl;

            // up = cross(forward, right)
            double ux = fy * rz - fz * ry;
            double uy = fz * rx - fx * rz;
            double uz = fx * ry - fy * rx;

            return FromBasis(rx, ry, rz, ux, uy, uz, fx, fy, fz);
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, Vector3.up);
        }

        // Shortest-arc rotation taking +Z onto the (unit) direction; fallback when forward is parallel to up.
        private static Quaternion FromForward(double fx, double fy, double fz)
        {
            // axis = cross((0,0,1), f) = (-fy, fx, 0)
            double ax = -fy, ay = fx;
            double al = System.Math.Sqrt(ax * ax + ay * ay);
            if (al < 1e-9)
                return fz > 0 ? identity : new Quaternion(0f, 1f, 0f, 0f);
            double angle = System.Math.Acos(System.Math.Max(-1.0, System.Math.Min(1.0, fz)));
            double s = System.Math.Sin(angle * 0.5) / al;
            return new Quaternion((float)(ax * s), (float)(ay * s), 0f, (float)System.Math.Cos(angle * 0.5));
        }

        // Quaternion from an orthonormal basis given as its right (X), up (Y) and forward (Z) columns.
        private static Quaternion FromBasis(double m00, double m10, double m20, double m01, double m11, double m21, double m02, double m12, double m22)
        {
            double trace = m00 + m11 + m22;
            double qx, qy, qz, qw;
            if (trace > 0.0)
            {
                double s = System.Math.Sqrt(trace + 1.0) * 2.0;
                qw = 0.25 * s;
                qx = (m21 - m12) / s;
                qy = (m02 - m20) / s;
                qz = (m10 - m01) / s;
            }
            else if (m00 > m11 && m00 > m22)
            {
                double s = System.Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0;
                qw = (m21 - m12) / s;
                qx = 0.25 * s;
                qy = (m01 + m10) / s;
                qz = (m02 + m20) / s;
            }
            else if (m11 > m22)
            {
                double s = System.Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0;
                qw = (m02 - m20) / s;
                qx = (m01 + m10) / s;
                qy = 0.25 * s;
                qz = (m12 + m21) / s;
            }
            else
            {
                double s = System.Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0;
                qw = (m10 - m01) / s;
                qx = (m02 + m20) / s;
                qy = (m12 + m21) / s;
                qz = 0.25 * s;
            }
            return new Quaternion((float)qx, (float)qy, (float)qz, (float)qw);
        }

        private static Quaternion NormalizeOrIdentity(float x, float y, float z, float w)
        {
            double n = System.Math.Sqrt((double)x * x + (double)y * y + (double)z * z + (double)w * w);
            if (n < 1e-12)
                return identity;
            return new Quaternion((float)(x / n), (float)(y / n), (float)(z / n), (float)(w / n));
        }

        /// <summary>Spherical interpolation along the shortest arc, t clamped to [0, 1]; result normalized.</summary>
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            double dot = (double)a.x * b.x + (double)a.y * b.y + (double)a.z * b.z + (double)a.w * b.w;
            double bx = b.x, by = b.y, bz = b.z, bw = b.w;
            if (dot < 0.0)
            {
                dot = -dot;
                bx = -bx; by = -by; bz = -bz; bw = -bw;
            }

            double wa, wb;
            if (dot > 0.9995)
            {
                wa = 1.0 - t;
                wb = t;
            }
            else
            {
                double theta = System.Math.Acos(System.Math.Min(dot, 1.0));
                double sinTheta = System.Math.Sin(theta);
                wa = System.Math.Sin((1.0 - t) * theta) / sinTheta;
                wb = System.Math.Sin(t * theta) / sinTheta;
            }

            return NormalizeOrIdentity(
                (float)(a.x * wa + bx * wb),
                (float)(a.y * wa + by * wb),
                (float)(a.z * wa + bz * wb),
                (float)(a.w * wa + bw * wb));
        }

        /// <summary>Component-wise interpolation along the shortest arc, t clamped to [0, 1]; result normalized.</summary>
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float sign = Dot(a, b) < 0f ? -1f : 1f;
            float u = 1f - t;
            return NormalizeOrIdentity(
                a.x * u + sign * b.x * t,
                a.y * u + sign * b.y * t,
                a.z * u + sign * b.z * t,
                a.w * u + sign * b.w * t);
        }

        /// <summary>Combined rotation: rhs applied first, then lhs.</summary>
        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        /// <summary>Rotates the point by the rotation.</summary>
        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            // v' = v + 2w(q x v) + 2 q x (q x v)
            float qx = rotation.x, qy = rotation.y, qz = rotation.z, qw = rotation.w;
            float tx = 2f * (qy * point.z - qz * point.y);
            float ty = 2f * (qz * point.x - qx * point.z);
            float tz = 2f * (qx * point.y - qy * point.x);
            return new Vector3(
                point.x + qw * tx + (qy * tz - qz * ty),
                point.y + qw * ty + (qz * tx - qx * tz),
                point.z + qw * tz + (qx * ty - qy * tx));
        }

        /// <summary>True when the rotations are (almost) identical, as judged by their dot product.</summary>
        public static bool operator ==(Quaternion lhs, Quaternion rhs) => Dot(lhs, rhs) > 1f - DotEpsilon;

        public static bool operator !=(Quaternion lhs, Quaternion rhs) => !(lhs == rhs);

        public override bool Equals(object other) =>
            other is Quaternion q && x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);

        public override int GetHashCode() =>
            x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
    }
}
