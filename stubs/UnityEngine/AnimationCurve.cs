// Stand-in for UnityEngine.AnimationCurve and Keyframe: plain replacement so the project's code runs; not the real engine.
namespace UnityEngine
{
    /// <summary>
    /// In this stub time and both tangents are internal fields and the constructor is internal, so
    /// only value can be read or set from outside; Unity exposes all four publicly.
    /// </summary>
    public struct Keyframe
    {
        internal float time;
        public float value;
        internal float inTangent;
        internal float outTangent;

        internal Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    public class AnimationCurve
    {
        private readonly Keyframe[] _keys;

        private AnimationCurve(Keyframe[] keys)
        {
            _keys = keys;
        }

        public Keyframe[] keys
        {
            get { return (Keyframe[])_keys.Clone(); }
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe[]
            {
                new Keyframe(timeStart, valueStart, 0f, 0f),
                new Keyframe(timeEnd, valueEnd, 0f, 0f)
            });
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            // Equal start and end times give an infinite or NaN tangent in this stub; Unity
            // instead returns a curve with one key.
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe[]
            {
                new Keyframe(timeStart, valueStart, 0f, tangent),
                new Keyframe(timeEnd, valueEnd, tangent, 0f)
            });
        }

        // Cubic Hermite between the two keys around time; held at the end values outside the keys.
        public float Evaluate(float time)
        {
            Keyframe first = _keys[0];
            Keyframe last = _keys[_keys.Length - 1];
            if (time <= first.time)
            {
                return first.value;
            }
            if (time >= last.time)
            {
                return last.value;
            }
            int i = 1;
            while (_keys[i].time <= time)
            {
                i++;
            }
            Keyframe k0 = _keys[i - 1];
            Keyframe k1 = _keys[i];
            float dt = k1.time - k0.time;
            float t = (time - k0.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float m0 = k0.outTangent * dt;
            float m1 = k1.inTangent * dt;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0
                + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * m1;
        }
    }
}
