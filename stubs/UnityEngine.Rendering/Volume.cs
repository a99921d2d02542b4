// Stand-in for URP's post-processing Volume and its parameters (UnityEngine.Rendering): values kept, nothing rendered.
namespace UnityEngine.Rendering
{
    /// <summary>
    /// Only weight is kept; unlike URP, no profile is held and nothing blends this volume into
    /// rendering.
    /// </summary>
    public class Volume : MonoBehaviour
    {
        public float weight = 1f;
    }

    public abstract class VolumeParameter
    {
        public bool overrideState;
    }

    public class VolumeParameter<T> : VolumeParameter
    {
        protected T m_Value;

        public VolumeParameter() { }
        public VolumeParameter(T value, bool overrideState = false)
        {
            m_Value = value;
            this.overrideState = overrideState;
        }

        public virtual T value
        {
            get => m_Value;
            set => m_Value = value;
        }

        public void Override(T x)
        {
            overrideState = true;
            value = x;
        }

        public override string ToString() => $"{value} ({overrideState})";
    }

    public class FloatParameter : VolumeParameter<float>
    {
        public FloatParameter(float value, bool overrideState = false) : base(value, overrideState) { }
    }

    // The value is kept within [min, max].
    public class ClampedFloatParameter : FloatParameter
    {
        public float min;
        public float max;

        public ClampedFloatParameter(float value, float min, float max, bool overrideState = false)
            : base(value, overrideState)
        {
            this.min = min;
            this.max = max;
            m_Value = Clamp(value);
        }

        private float Clamp(float x) => x < min ? min : x > max ? max : x;

        public override float value
        {
            get => m_Value;
            set => m_Value = Clamp(value);
        }
    }
}
