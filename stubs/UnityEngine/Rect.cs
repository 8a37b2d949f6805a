// Stand-in for UnityEngine.Rect: plain replacement so the project's code runs; not the real engine.
namespace UnityEngine
{
    public struct Rect
    {
        private float _x;
        private float _y;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        public Rect(Vector2 position, Vector2 size)
        {
            _x = position.x;
            _y = position.y;
            _width = size.x;
            _height = size.y;
        }

        public Rect(Rect source)
        {
            _x = source._x;
            _y = source._y;
            _width = source._width;
            _height = source._height;
        }

        public float x
        {
            get { return _x; }
            set { _x = value; }
        }

        public float y
        {
            get { return _y; }
            set { _y = value; }
        }

        public float width
        {
            get { return _width; }
            set { _width = value; }
        }

        public float height
        {
            get { return _height; }
            set { _height = value; }
        }

        /// <summary>
        /// Read-only here; Unity's Rect.center also has a setter that moves the rectangle without
        /// changing its size.
        /// </summary>
        public Vector2 center
        {
            get { return new Vector2(_x + _width / 2f, _y + _height / 2f); }
        }

        public float xMin
        {
            get { return _x; }
            set
            {
                float oldxmax = xMax;
                _x = value;
                _width = oldxmax - _x;
            }
        }

        public float yMin
        {
            get { return _y; }
            set
            {
                float oldymax = yMax;
                _y = value;
                _height = oldymax - _y;
            }
        }

        public float xMax
        {
            get { return _width + _x; }
            set { _width = value - _x; }
        }

        public float yMax
        {
            get { return _height + _y; }
            set { _height = value - _y; }
        }

        public bool Contains(Vector3 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }
    }
}
