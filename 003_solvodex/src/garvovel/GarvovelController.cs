using UnityEngine;

namespace garvovel
{
    /// <summary>
    /// The state of one handheld controller as its provider last read it: connection, input
    /// module, orientation and motion, touchpad, buttons and gestures. A Down or Up is true for the
    /// one read in which the button went down or up; a gesture for the read in which the finger left
    /// the pad after a swipe of at least a third of it, in the swipe's main direction.
    /// </summary>
    public class GarvovelController
    {
        private const float SwipeDistance = 0.3f;

        private readonly IControllerProvider _provider;
        private readonly ControllerState _state = new ControllerState();
        private Vector2 _touchStart;

        internal GarvovelController(IControllerProvider provider)
        {
            _provider = provider;
            curModule = GarvovelInputModuleManager.InputType.Point;
        }

        internal void Update()
        {
            _provider.ReadState(_state, true);
            ConnectionState = _state.connectionState;
            ErrorDetails = _state.errorDetails;
            Orientation = _state.orientation;
            Recentered = _state.recentered;

            TriggerButtonDown = _state.triggerButtonState && !TriggerButton;
            TriggerButtonUp = !_state.triggerButtonState && TriggerButton;
            TriggerButton = _state.triggerButtonState;
            AppButtonDown = _state.appButtonState && !AppButton;
            AppButtonUp = !_state.appButtonState && AppButton;
            AppButton = _state.appButtonState;
            HomeButtonDown = _state.homeButtonState && !HomeButton;
            HomeButtonUp = !_state.homeButtonState && HomeButton;
            HomeButton = _state.homeButtonState;
            ReturnButtonDown = _state.returnButtonState && !ReturnButton;
            ReturnButtonUp = !_state.returnButtonState && ReturnButton;
            ReturnButton = _state.returnButtonState;

            TouchDown = _state.isTouching && !IsTouching;
            TouchUp = !_state.isTouching && IsTouching;
            IsTouching = _state.isTouching;
            if (TouchDown)
            {
                _touchStart = _state.touchPos;
            }
            // The pad's y grows downwards, so a swipe up has a negative y.
            Vector2 swipe = TouchUp ? TouchPos - _touchStart : Vector2.zero;
            bool across = Mathf.Abs(swipe.x) >= Mathf.Abs(swipe.y);
            TouchGestureLeft = across && swipe.x <= -SwipeDistance;
            TouchGestureRight = across && swipe.x >= SwipeDistance;
            TouchGestureUp = !across && swipe.y <= -SwipeDistance;
            TouchGestureDown = !across && swipe.y >= SwipeDistance;
            if (IsTouching)
            {
                TouchPos = _state.touchPos;
            }
        }

        public GarvovelConnectionState ConnectionState { get; private set; }
        public GarvovelInputModuleManager.InputType curModule { get; private set; }
        public string ErrorDetails { get; private set; }

        public Quaternion Orientation { get; private set; }
        public Vector3 Gyro { get; private set; }
        public Vector3 Accel { get; private set; }

        public bool IsTouching { get; private set; }
        public bool TouchDown { get; private set; }
        public bool TouchUp { get; private set; }
        public Vector2 TouchPos { get; private set; }
        public bool Recentered { get; private set; }

        public bool TriggerButton { get; private set; }
        public bool TriggerButtonDown { get; private set; }
        public bool TriggerButtonUp { get; private set; }
        public bool AppButton { get; private set; }
        public bool AppButtonDown { get; private set; }
        public bool AppButtonUp { get; private set; }
        public bool HomeButton { get; private set; }
        public bool HomeButtonDown { get; private set; }
        public bool HomeButtonUp { get; private set; }
        public bool ReturnButton { get; private set; }
        public bool ReturnButtonDown { get; private set; }
        public bool ReturnButtonUp { get; private set; }

        public bool TouchGestureLeft { get; private set; }
        public bool TouchGestureRight { get; private set; }
        public bool TouchGestureUp { get; private set; }
        public bool TouchGestureDown { get; private set; }
    }
}
