// Stand-in for Unity's Mathf: float math helpers with Unity's clamping/rounding rules, plus a gradient-noise PerlinNoise.
namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)System.Math.PI;
        public const float Deg2Rad = PI * 2f / 360f;
        public const float Rad2Deg = 1f / Deg2Rad;

        public static float Sin(float f) => (float)System.Math.Sin(f);
        public static float Cos(float f) => (float)System.Math.Cos(f);
        public static float Atan2(float y, float x) => (float)System.Math.Atan2(y, x);
        public static float Pow(float f, float p) => (float)System.Math.Pow(f, p);
        public static float Abs(float f) => System.Math.Abs(f);

        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;

        /// <summary>1 for zero and positive values, -1 for negative ones.</summary>
        public static float Sign(float f) => f >= 0f ? 1f : -1f;

        public static float Clamp(float value, float min, float max)
        {
            if (value < min) value = min;
            else if (value > max) value = max;
            return value;
        }

        public static int Clamp(int value, int min, int max)
        {
            if (value < min) value = min;
            else if (value > max) value = max;
            return value;
        }

        public static float Clamp01(float value)
        {
            if (value < 0f) return 0f;
            if (value > 1f) return 1f;
            return value;
        }

        /// <summary>Linear interpolation with t clamped to [0, 1].</summary>
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        /// <summary>Steps current towards target by at most maxDelta, never overshooting.</summary>
        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (System.Math.Abs(target - current) <= maxDelta)
                return target;
            return current + Sign(target - current) * maxDelta;
        }

        /// <summary>Wraps t into [0, length].</summary>
        public static float Repeat(float t, float length)
        {
            return Clamp(t - (float)System.Math.Floor(t / length) * length, 0f, length);
        }

        /// <summary>Nearest integer; halves round to the even neighbour.</summary>
        public static int RoundToInt(float f) => (int)System.Math.Round(f);

        public static int FloorToInt(float f) => (int)System.Math.Floor(f);

        // ---- Perlin-style gradient noise -------------------------------------------------------

        private static readonly int[] NoisePerm = BuildNoisePermutation();

        // Fixed pseudo-random permutation of 0..255 (repeated twice to avoid index wrapping).
        private static int[] BuildNoisePermutation()
        {
            int[] p = new int[256];
            for (int i = 0; i < 256; i++) p[i] = i;
            uint s = 0x9E3779B9u;
            for (int i = 255; i > 0; i--)
            {
                s ^= s << 13;
                s ^= s >> 17;
                s ^= s << 5;
                int j = (int)(s % (uint)(i + 1));
                int tmp = p[i];
                p[i] = p[j];
                p[j] = tmp;
            }
            int[] perm = new int[512];
            for (int i = 0; i < 512; i++) perm[i] = p[i & 255];
            return perm;
        }

        private static double NoiseFade(double t) => t * t * t * (t * (t * 6.0 - 15.0) + 10.0);

        // Dot product of one of 8 unit gradient directions with the offset (dx, dy).
        private static double NoiseGrad(int hash, double dx, double dy)
        {
            const double d = 0.70710678118654752;
            switch (hash & 7)
            {
                case 0: return dx;
                case 1: return -dx;
                case 2: return dy;
                case 3: return -dy;
                case 4: return (dx + dy) * d;
                case 5: return (-dx + dy) * d;
                case 6: return (dx - dy) * d;
                default: return (-dx - dy) * d;
            }
        }

        /// <summary>
        /// Smooth, deterministic 2D gradient noise in [0, 1] (0.5 at integer lattice points).
        /// </summary>
        public static float PerlinNoise(float x, float y)
        {
            double fx = System.Math.Floor(x);
            double fy = System.Math.Floor(y);
            double dx = x - fx;
            double dy = y - fy;
            int ix = (int)((long)fx & 255);
            int iy = (int)((long)fy & 255);

            int aa = NoisePerm[NoisePerm[ix] + iy];
            int ab = NoisePerm[NoisePerm[ix] + iy + 1];
            int ba = NoisePerm[NoisePerm[ix + 1] + iy];
            int bb = NoisePerm[NoisePerm[ix + 1] + iy + 1];

            double u = NoiseFade(dx);
            double v = NoiseFade(dy);

            double x1 = NoiseGrad(aa, dx, dy) + u * (NoiseGrad(ba, dx - 1.0, dy) - NoiseGrad(aa, dx, dy));
            double x2 = NoiseGrad(ab, dx, dy - 1.0) + u * (NoiseGrad(bb, dx - 1.0, dy - 1.0) - NoiseGrad(ab, dx, dy - 1.0));
            double n = x1 + v * (x2 - x1);

            // Unit gradients keep |n| below ~0.71; stretch to fill [0, 1] and clamp for safety.
            return Clamp01((float)(0.5 + n * 0.7));
        }
    }
}
