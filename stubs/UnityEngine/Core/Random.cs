// Stand-in for Unity's UnityEngine.Random (xorshift128, seeded from the clock at start, repeatable after InitState).
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State
        {
            [SerializeField] private int s0, s1, s2, s3;
            internal State(uint a, uint b, uint c, uint d) { s0 = (int)a; s1 = (int)b; s2 = (int)c; s3 = (int)d; }
            internal uint this[int i] => (uint)(i == 0 ? s0 : i == 1 ? s1 : i == 2 ? s2 : s3);
        }

        private static uint x, y, z, w;

        static Random() { InitState((int)DateTime.Now.Ticks); }

        public static void InitState(int seed)
        {
            // Seeding as Mersenne Twister's init does: each word from the one before.
            x = (uint)seed;
            y = 1812433253u * x + 1;
            z = 1812433253u * y + 1;
            w = 1812433253u * z + 1;
        }

        public static State state
        {
            get => new State(x, y, z, w);
            set { x = value[0]; y = value[1]; z = value[2]; w = value[3]; }
        }

        private static uint Next()
        {
            uint t = x ^ (x << 11);
            x = y; y = z; z = w;
            return w = w ^ (w >> 19) ^ t ^ (t >> 8);
        }

        /// <summary>In [0, 1], both ends included.</summary>
        public static float value => (Next() & 0x7FFFFF) / 8388607f;

        public static float Range(float min, float max) => min + (max - min) * value;

        /// <summary>In [min, max), max excluded; min when max &lt;= min.</summary>
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            return min + (int)(Next() % (uint)(max - min));
        }

        public static Vector2 insideUnitCircle
        {
            get { float a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); }
        }
    }
}
