using UnityEngine;

namespace solvodex
{
    /// <summary>
    /// The head and camera rig. The head tracker is a device; with no headset here, the head pose
    /// is the local pose of the rig's TrackingSpace/CenterEyeAnchor, and the display settings
    /// (assist eye, time wrap) are kept as plain state.
    /// </summary>
    public class SolvodexCameraRig : MonoBehaviourSingleton<SolvodexCameraRig>
    {
        /// <summary>
        /// Reads the head pose off the rig's center eye anchor.
        /// </summary>
        public class HeadSensor
        {
            private readonly SolvodexCameraRig _rig;

            public HeadSensor(SolvodexCameraRig rig)
            {
                _rig = rig;
            }

            public Pose GetHeadPose()
            {
                return GetHeadPose(0d);
            }

            /// <summary>
            /// There is no prediction without a tracker, so the time is not used.
            /// </summary>
            public Pose GetHeadPose(double predictionTime)
            {
                Pose pose = new Pose();
                pose.orientation = Quaternion.identity;
                Transform centerEye = _rig.CenterEye;
                if (centerEye != null)
                {
                    pose.position = centerEye.localPosition;
                    pose.orientation = centerEye.localRotation;
                }
                return pose;
            }
        }

        private HeadSensor _sensor;
        private bool _assistEye;
        private CameraTimeWrap _timeWrapMode = CameraTimeWrap.Loop;

        public static SolvodexCameraRig FindDevice()
        {
            return Instance;
        }

        public HeadSensor Sensor
        {
            get
            {
                if (_sensor == null)
                {
                    _sensor = new HeadSensor(this);
                }
                return _sensor;
            }
        }

        private Transform CenterEye
        {
            get { return transform.Find("TrackingSpace/CenterEyeAnchor"); }
        }

        /// <summary>
        /// Makes the current heading the forward one: the center eye keeps its pitch and roll and
        /// loses its yaw.
        /// </summary>
        public void Recenter()
        {
            Transform centerEye = CenterEye;
            if (centerEye != null)
            {
                Vector3 euler = centerEye.localRotation.eulerAngles;
                centerEye.localRotation = Quaternion.Euler(euler.x, 0f, euler.z);
            }
        }

        public void SwitchAssistEye(bool on)
        {
            _assistEye = on;
        }

        public void SetTimeWrapMode(CameraTimeWrap mode)
        {
            _timeWrapMode = mode;
        }
    }
}
