// Stands in for UnityEngine.Random: a seedable xorshift128 generator.
namespace UnityEngine
{
    public static class Random
    {
        static uint s_X, s_Y, s_Z, s_W;
        static int s_Seed;

        static Random() { InitState(System.Environment.TickCount); }

        public static void InitState(int seed)
        {
            s_Seed = seed;
            s_X = (uint)seed;
            s_Y = s_X * 1812433253u + 1u;
            s_Z = s_Y * 1812433253u + 1u;
            s_W = s_Z * 1812433253u + 1u;
        }

        public static int seed
        {
            get { return s_Seed; }
            set { InitState(value); }
        }

        static uint Next()
        {
            uint lT = s_X ^ (s_X << 11);
            s_X = s_Y;
            s_Y = s_Z;
            s_Z = s_W;
            s_W = s_W ^ (s_W >> 19) ^ lT ^ (lT >> 8);
            return s_W;
        }

        // In [0, 1], both ends included.
        public static float value { get { return (Next() & 0x7FFFFFu) / 8388607f; } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        // min included, max excluded; min when the range is empty.
        public static int Range(int min, int max)
        {
            if (max <= min)
                return min;
            return min + (int)(Next() % (uint)(max - min));
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 lPoint;
                do
                {
                    lPoint = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                } while (lPoint.sqrMagnitude > 1f);
                return lPoint;
            }
        }
    }
}
