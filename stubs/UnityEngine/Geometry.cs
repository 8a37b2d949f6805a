// Stand-in for UnityEngine.Ray, Plane, LayerMask, RaycastHit, RaycastHit2D and Random: plain replacement so the project's code runs; not the real engine.
namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 _origin;
        private Vector3 _direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            _origin = origin;
            _direction = direction.normalized;
        }

        public Vector3 origin
        {
            get { return _origin; }
            set { _origin = value; }
        }

        public Vector3 direction
        {
            get { return _direction; }
            set { _direction = value.normalized; }
        }

        public Vector3 GetPoint(float distance)
        {
            return _origin + _direction * distance;
        }
    }

    public struct Plane
    {
        private Vector3 _normal;
        private float _distance;

        public Plane(Vector3 inNormal, float d)
        {
            _normal = inNormal.normalized;
            _distance = d;
        }

        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, _normal);
            float ndot = -Vector3.Dot(ray.origin, _normal) - _distance;
            // Only an exact zero counts as parallel here. Unity treats a dot product within
            // Mathf.Approximately of zero as parallel, so a nearly parallel ray can return true
            // with a huge enter here but false in Unity.
            if (vdot == 0f)
            {
                enter = 0f;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0f;
        }
    }

    public struct LayerMask
    {
        private int _mask;

        public static implicit operator int(LayerMask mask)
        {
            return mask._mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask._mask = intVal;
            return mask;
        }
    }

    public struct RaycastHit
    {
        public float distance;
    }

    public struct RaycastHit2D
    {
        public float fraction;
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        // Whole number from min up to but not including max.
        public static int Range(int min, int max)
        {
            return _random.Next(min, max);
        }
    }
}
