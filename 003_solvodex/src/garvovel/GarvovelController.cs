using UnityEngine;

namespace garvovel
{
    /// <summary>
    /// The state of one handheld controller as its provider last read it: connection, input
    /// module, orientation and motion, touchpad, buttons and gestures.
    /// </summary>
    public class GarvovelController
    {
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
