// Stand-in for Unity's AnimationCurve and Keyframe: cubic Hermite curves evaluated from key tangents.
namespace UnityEngine
{
    public struct Keyframe
    {
        private float m_Time;
        private float m_Value;
        private float m_InTangent;
        private float m_OutTangent;

        public Keyframe(float time, float value)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = 0f;
            m_OutTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
        }

        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }

        /// <summary>Slope (value per unit time) arriving at this key.</summary>
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }

        /// <summary>Slope (value per unit time) leaving this key.</summary>
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
    }

    public class AnimationCurve
    {
        // Always kept sorted by time.
        private Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// <summary>A copy of the keys; assigning stores a time-sorted copy.</summary>
        public Keyframe[] keys
        {
            get => (Keyframe[])m_Keys.Clone();
            set
            {
                Keyframe[] copy = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                // Stable insertion sort by time.
                for (int i = 1; i < copy.Length; i++)
                {
                    Keyframe k = copy[i];
                    int j = i - 1;
                    while (j >= 0 && copy[j].time > k.time)
                    {
                        copy[j + 1] = copy[j];
                        j--;
                    }
                    copy[j + 1] = k;
                }
                m_Keys = copy;
            }
        }

        /// <summary>
        /// Inserts a key with automatically computed smooth tangents and returns its index,
        /// or -1 when a key already exists at that time.
        /// </summary>
        public int AddKey(float time, float value)
        {
            int index = 0;
            while (index < m_Keys.Length && m_Keys[index].time < time)
                index++;
            if (index < m_Keys.Length && m_Keys[index].time == time)
                return -1;

            Keyframe[] grown = new Keyframe[m_Keys.Length + 1];
            System.Array.Copy(m_Keys, 0, grown, 0, index);
            System.Array.Copy(m_Keys, index, grown, index + 1, m_Keys.Length - index);
            grown[index] = new Keyframe(time, value);

            // Smooth tangent: slope to the single neighbour at an end, mean of both slopes inside.
            if (grown.Length >= 2)
            {
                float slope;
                if (index == 0)
                    slope = Slope(grown[0], grown[1]);
                else if (index == grown.Length - 1)
                    slope = Slope(grown[index - 1], grown[index]);
                else
                    slope = 0.5f * (Slope(grown[index - 1], grown[index]) + Slope(grown[index], grown[index + 1]));
                grown[index].inTangent = slope;
                grown[index].outTangent = slope;
            }

            m_Keys = grown;
            return index;
        }

        private static float Slope(Keyframe a, Keyframe b)
        {
            float dt = b.time - a.time;
            return dt != 0f ? (b.value - a.value) / dt : 0f;
        }

        /// <summary>
        /// Value at the given time: cubic Hermite between the neighbouring keys, held constant
        /// before the first and after the last key; 0 for an empty curve.
        /// </summary>
        public float Evaluate(float time)
        {
            int n = m_Keys.Length;
            if (n == 0)
                return 0f;
            if (n == 1 || time <= m_Keys[0].time)
                return m_Keys[0].value;
            if (time >= m_Keys[n - 1].time)
                return m_Keys[n - 1].value;

            int i = 0;
            while (i < n - 2 && time >= m_Keys[i + 1].time)
                i++;
            Keyframe k0 = m_Keys[i];
            Keyframe k1 = m_Keys[i + 1];

            float dt = k1.time - k0.time;
            if (dt <= 0f)
                return k1.value;
            // An infinite tangent means a stepped segment.
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
                return k0.value;

            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }

        /// <summary>Curve from (timeStart, valueStart) to (timeEnd, valueEnd) with flat tangents at both ends.</summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0f, 0f),
                new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
    }
}
