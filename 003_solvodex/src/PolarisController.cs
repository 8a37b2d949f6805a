/*
 * Finds the OpenVR controller whose role hint matches `role`, then tracks its touchpad velocity,
 * reads its power-button mode and drives highlight materials and indicator objects on the
 * controller model. Update keeps calling CheckDevice until a device index is stored and handed to
 * the SteamVR components on the same object. While the device is not connected, Update moves the
 * model below the headset for a few frames. FixedUpdate copies the controller state into `_state`
 * on each physics step, and TouchpadRelPos and TouchpadVel read from it. OnEnable gives Indicators
 * the same Components instance, so it must run before any highlight or indicator call.
 */
using UnityEngine;
using UnityEngine.UI;

public class PolarisController : MonoBehaviour
{
    /// <summary>
    /// Values 0 to 3 read from the device map to these values in GetPowerButtonMode. PBM_Unknown
    /// covers no device, a failed read, or any other value.
    /// </summary>
    public enum PowerButtonMode
    {
        PBM_Unknown = -1,
        PBM_Default = 1,
        PBM_Speed = 2,
    };

    /// <summary>
    /// Holds one Part per physical control. Index-based loops reach each Part through ComponentID.
    /// </summary>
    [System.Serializable]
    private class Components
    {
        /// <summary>
        /// Pairs a renderer with a highlight material and keeps the renderer's own material so the
        /// highlight can be undone.
        /// </summary>
        [System.Serializable]
        public class Part
        {
            [SerializeField]
            private MeshRenderer _renderer;
            [SerializeField]
            private Material _highlightMaterial;

            /// <summary>
            /// Null until Init runs, so Highlight(false) restores the original material only after
            /// Init has been called.
            /// </summary>
            private Material _material;

            /// <summary>
            /// Reading `renderer.material` gives this renderer its own material instance, so
            /// restoring it later does not touch the shared asset.
            /// </summary>
            public void Init()
            {
                _material = _renderer.material;
            }

            /// <summary>
            /// Swaps whole materials instead of changing properties, so switching back is exact.
            /// </summary>
            public void Highlight(bool enable)
            {
                _renderer.material = enable ? _highlightMaterial : _material;
            }
        };

        [SerializeField]
        private Part _body;
        [SerializeField]
        private Part _trigger;
        [SerializeField]
        private Part _stick;
        [SerializeField]
        private Part _B;
        [SerializeField]
        private Part _A;
        [SerializeField]
        private Part _home;
        [SerializeField]
        private Part _Lgrip;
        [SerializeField]
        private Part _Rgrip;

        /// <summary>
        /// Every Part must have its renderer assigned, because Init reads from it directly.
        /// </summary>
        public void Init()
        {
            _body.Init();
            _A.Init();
            _B.Init();
            _trigger.Init();
            _stick.Init();
            _home.Init();
            _Lgrip.Init();
            _Rgrip.Init();
        }

        /// <summary>
        /// Casts every integer from 0 to CID_COMPONENT_COUNT-1 to a ComponentID, so the enum values
        /// must stay contiguous with the count last, or some part is skipped.
        /// </summary>
        public void ClearAllHighlights()
        {
            for (int i = 0; i < (int)ComponentID.CID_COMPONENT_COUNT; ++i)
            {
                HighlightComponent((ComponentID)i, false);
            }
        }

        /// <summary>
        /// An id with no case, such as CID_COMPONENT_COUNT, changes nothing.
        /// </summary>
        public void HighlightComponent(ComponentID part, bool enable)
        {
            switch (part)
            {
                case ComponentID.CID_BODY:
                    if (_body != null) _body.Highlight(enable);
                    break;
                case ComponentID.CID_TRIGGER:
                    if (_trigger != null) _trigger.Highlight(enable);
                    break;
                case ComponentID.CID_STICK:
                    if (_stick != null) _stick.Highlight(enable);
                    break;
                case ComponentID.CID_B:
                    if (_B != null) _B.Highlight(enable);
                    break;
                case ComponentID.CID_A:
                    if (_A != null) _A.Highlight(enable);
                    break;
                case ComponentID.CID_HOME:
                    if (_home != null) _home.Highlight(enable);
                    break;
                case ComponentID.CID_LGRIP:
                    if (_Lgrip != null) _Lgrip.Highlight(enable);
                    break;
                case ComponentID.CID_RGRIP:
                    if (_Rgrip != null) _Rgrip.Highlight(enable);
                    break;
                default:
                    break;
            }
        }
    };

    /// <summary>
    /// Maps each IndicatorId to a GameObject and to the model parts that light up with it.
    /// </summary>
    [System.Serializable]
    private class Indicators
    {
        [SerializeField]
        private GameObject _indicator_2;
        [SerializeField]
        private GameObject _indicator_3;
        [SerializeField]
        private GameObject _indicator_4;
        [SerializeField]
        private GameObject _indicator_5;
        [SerializeField]
        private GameObject _indicator_6;
        [SerializeField]
        private GameObject _indicator_7;
        [SerializeField]
        private GameObject _indicator_7_2;
        [SerializeField]
        private GameObject _indicator_8;
        [SerializeField]
        private GameObject _indicator_9;
        [SerializeField]
        private GameObject _indicator_not_connected;

        /// <summary>
        /// Init overwrites this serialized value with the controller's own Components, so
        /// highlights act on the renderers that were initialised.
        /// </summary>
        [SerializeField]   
        private Components _parts;

        public void Init(Components parts)
        {
            _parts = parts;
        }

        /// <summary>
        /// The four IID_5 ids share one object. Ids with no case, such as IID_1, return null.
        /// </summary>
        public GameObject GetIndicator(IndicatorId id)
        {
            switch (id)
            {
                case IndicatorId.IID_NOT_CONNECTED:
                    return _indicator_not_connected;
                case IndicatorId.IID_2:
                    return _indicator_2;
                case IndicatorId.IID_3:
                    return _indicator_3;
                case IndicatorId.IID_4:
                    return _indicator_4;
                case IndicatorId.IID_5_1:
                case IndicatorId.IID_5_2:
                case IndicatorId.IID_5_3:
                case IndicatorId.IID_5_4:
                    return _indicator_5;
                case IndicatorId.IID_6:
                    return _indicator_6;     
                case IndicatorId.IID_7:
                    return _indicator_7;
                case IndicatorId.IID_7_2:
                    return _indicator_7_2;
                case IndicatorId.IID_8:
                    return _indicator_8;  
                case IndicatorId.IID_9:
                    return _indicator_9;
            }
            return null;
        }

        /// <summary>
        /// Clears every other indicator and highlight first, so only one indicator is shown at a
        /// time. When it is called twice in a row, the second call wins. With show false, it leaves
        /// everything off. IID_NOT_CONNECTED lights no parts.
        /// </summary>
        public void ShowIndicator(IndicatorId id, bool show)
        {
            ClearIndicators();

            switch (id)
            {
                case IndicatorId.IID_NOT_CONNECTED:
                    _indicator_not_connected.SetActive(show);
                    break;
                case IndicatorId.IID_2:
                    _parts.HighlightComponent(ComponentID.CID_TRIGGER, show);
                    _indicator_2.SetActive(show);
                    break;
                case IndicatorId.IID_3:
                    _parts.HighlightComponent(ComponentID.CID_LGRIP, show);
                    _parts.HighlightComponent(ComponentID.CID_RGRIP, show);
                    _indicator_3.SetActive(show);
                    break;
                case IndicatorId.IID_4:
                    _parts.HighlightComponent(ComponentID.CID_B, show);
                    _indicator_4.SetActive(show);
                    break;
                case IndicatorId.IID_5_1:
                case IndicatorId.IID_5_2:
                case IndicatorId.IID_5_3:
                case IndicatorId.IID_5_4: 
                    _parts.HighlightComponent(ComponentID.CID_STICK, show);
                    _indicator_5.SetActive(show);
                    break;
                case IndicatorId.IID_6:
                    _parts.HighlightComponent(ComponentID.CID_STICK, show);
                    _indicator_6.SetActive(show);
                    break;
                case IndicatorId.IID_7:
                    _parts.HighlightComponent(ComponentID.CID_A, show);
                    _indicator_7.SetActive(show);
                    break;
                case IndicatorId.IID_7_2:
                    _parts.HighlightComponent(ComponentID.CID_STICK, show);
                    _indicator_7_2.SetActive(show);
                    break;
                case IndicatorId.IID_8:
                    _parts.HighlightComponent(ComponentID.CID_HOME, show);
                    _indicator_8.SetActive(show);
                    break;
                case IndicatorId.IID_9:
                    _parts.HighlightComponent(ComponentID.CID_A, show);
                    _parts.HighlightComponent(ComponentID.CID_B, show);
                    _indicator_9.SetActive(show);
                    break;
            }
        }

        /// <summary>
        /// The not-connected object is left as it is, so a following ShowIndicator for another id
        /// can show beside it.
        /// </summary>
        public void ClearIndicators()
        {
            _parts.ClearAllHighlights();
            _indicator_5.SetActive(false);
            _indicator_6.SetActive(false);
            _indicator_2.SetActive(false);
            _indicator_3.SetActive(false);
            _indicator_4.SetActive(false);
            _indicator_7.SetActive(false);
            _indicator_7_2.SetActive(false);
            _indicator_8.SetActive(false);
            _indicator_9.SetActive(false);
        }
    }

    public Transform HMDTransform;
    public ControllerStates _ctrlStates;

    /// <summary>
    /// The values run from 0 to 7 with the count at 8, which ClearAllHighlights relies on.
    /// </summary>
    public enum ComponentID
    {
        CID_TRIGGER = 0,
        CID_STICK = 1,
        CID_B = 2,
        CID_A = 3,
        CID_HOME = 4,
        CID_LGRIP = 5,
        CID_RGRIP = 6,
        CID_BODY = 7,
        CID_COMPONENT_COUNT = 8,
    };

    [SerializeField]
    private Components _parts;

    /// <summary>
    /// The values are implicit, from IID_1 = 0 up to IID_NOT_CONNECTED = 13.
    /// </summary>
    public enum IndicatorId
    {
        IID_1 = 0,
        IID_2,
        IID_3,
        IID_4,
        IID_5_1,
        IID_5_2,
        IID_5_3,
        IID_5_4,
        IID_6,
        IID_7,
        IID_7_2,
        IID_8,
        IID_9,
        IID_NOT_CONNECTED,
    };

    [SerializeField]
    private Indicators _indicators;

    /// <summary>
    /// CheckDevice compares this role with each device's role hint to choose which controller this
    /// object follows.
    /// </summary>
    public Valve.VR.ETrackedControllerRole role = Valve.VR.ETrackedControllerRole.LeftHand;

    /// <summary>
    /// A value of -1 means no device was found yet. DeviceFound and IsConnected test this value.
    /// </summary>
    private int deviceIndex = -1; //< 外设序列号

    /// <summary>
    /// Captured in OnEnable. DefaultPosition uses only its x and z.
    /// </summary>
    private Vector3 _initPosition = Vector3.zero;
    private Quaternion _initRotation = Quaternion.identity;

    /// <summary>
    /// Counts how many frames in a row the model was moved to the default pose while disconnected.
    /// It stops at 5 and goes back to 0 once the device connects.
    /// </summary>
    private int resetPositionCounter = 0;

    private Vector2 _padVel = Vector2.zero;
    /// <summary>
    /// Positive infinity marks that there is no previous touch sample, so the first touched frame
    /// only stores a position and does not compute a velocity.
    /// </summary>
    private Vector2 _lastAxis = Vector2.positiveInfinity;
    /// <summary>
    /// Refilled by FixedUpdate. It keeps the last read state when a read fails.
    /// </summary>
    private Valve.VR.VRControllerState_t _state = new Valve.VR.VRControllerState_t();

    public Vector2 TouchpadVel
    {
        get
        {
            return _padVel;
        }
    }

    /// <summary>
    /// Returns the raw axis-0 position from the last successful FixedUpdate read, whether or not
    /// the pad is touched.
    /// </summary>
    public Vector2 TouchpadRelPos
    {
        get 
        {
            Vector2 ret = Vector2.zero;
            ret.x = _state.rAxis0.x;
            ret.y = _state.rAxis0.y;
            return ret;
        }
    }

    /// <summary>
    /// Stores the authored pose before moving the model, so DefaultPosition keeps the original x
    /// and z offsets.
    /// </summary>
    void OnEnable()
    {
        _initPosition = transform.position;
        _initRotation = transform.rotation;

        _parts.Init();
        _indicators.Init(_parts);

        // Rotation is left unchanged here. Update restores `_initRotation` only while the device
        // is disconnected.
        transform.position = DefaultPosition();
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Returns PBM_Unknown until CheckDevice has stored an index.
    /// </summary>
    public PowerButtonMode GetPowerButtonMode()
    {
        if (!DeviceFound())
        {
            return PowerButtonMode.PBM_Unknown;
        }

        Valve.VR.ETrackedPropertyError error = Valve.VR.ETrackedPropertyError.TrackedProp_Success;
        // Reads a vendor-specific 64-bit property one slot past the reserved start.
        System.UInt64 mode = Valve.VR.OpenVR.System.GetUint64TrackedDeviceProperty((uint)deviceIndex, Valve.VR.ETrackedDeviceProperty.Prop_VendorSpecific_Reserved_Start + 1, ref error);

        if (error != Valve.VR.ETrackedPropertyError.TrackedProp_Success)
        {
            return PowerButtonMode.PBM_Unknown;
        }

        // Even values (0, 2) mean default and odd values (1, 3) mean speed, so the low bit selects
        // the mode. Any value above 3 falls through to unknown.
        if (mode >= 0 && mode <= 3)
        {
            /*
	        LHR-11111111 (msb) V22 Power Mode:Default
	        LHR-22222222 (msb) V22 Power Mode:Speed
	        LHR-33333333 (msb) V21 Power Mode:Default
	        LHR-44444444 (msb) V21 Power Mode:Speed
	        */

            switch (mode)
            {
                case 0:
                case 2:
                    return PowerButtonMode.PBM_Default;
                case 1:
                case 3:
                    return PowerButtonMode.PBM_Speed;
            }
        }

        return PowerButtonMode.PBM_Unknown;
    }

    /// <summary>
    /// Clears all states first, so an unknown mode leaves nothing shown. With show false, the call
    /// only hides states.
    /// </summary>
    public void ShowPBMState(bool show)
    {
        //需要知道手柄状态。
        PowerButtonMode mode = GetPowerButtonMode();
        _ctrlStates.ClearStates();
        switch (mode)
        {
            case PowerButtonMode.PBM_Default:
                _ctrlStates.ShowState(ControllerStates.State.state_pbm_default, show);
                break;
            case PowerButtonMode.PBM_Speed:
                _ctrlStates.ShowState(ControllerStates.State.state_pbm_speed, show);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Compares the requested mode with the device's mode. For example, a request for Speed while
    /// the device reports Default shows state_pbm_require_speed. A matching mode shows the
    /// confirmed state. An unknown device mode always gives the "require" state.
    /// </summary>
    public void ShowPBMState(PowerButtonMode reqMode, bool show)
    {
        //需要知道手柄状态。
        PowerButtonMode mode = GetPowerButtonMode();
        _ctrlStates.ClearStates();

        switch (reqMode)
        {
            case PowerButtonMode.PBM_Default:
                if (reqMode == mode)
                {
                    _ctrlStates.ShowState(ControllerStates.State.state_pbm_default, show);
                }
                else
                {
                    _ctrlStates.ShowState(ControllerStates.State.state_pbm_require_default, show);
                }
                break;
            case PowerButtonMode.PBM_Speed:
                if (reqMode == mode)
                {
                    _ctrlStates.ShowState(ControllerStates.State.state_pbm_speed, show);
                }
                else
                {
                    _ctrlStates.ShowState(ControllerStates.State.state_pbm_require_speed, show);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Stops as soon as an index is known, so a found device is never searched for again.
    /// </summary>
    void CheckDevice()
    {
        if (DeviceFound()) return;
        if (Valve.VR.OpenVR.System == null) return;

        // Checks device slots 0 to 15 and takes the first one whose role hint equals `role`. The
        // read error is not checked, so a failed read is only matched if its result happens to
        // equal the role.
        for (uint i = 0; i < 16u; ++i)
        {
            Valve.VR.ETrackedPropertyError error = Valve.VR.ETrackedPropertyError.TrackedProp_Success;
            Valve.VR.ETrackedControllerRole role2 = (Valve.VR.ETrackedControllerRole)Valve.VR.OpenVR.System.GetInt32TrackedDeviceProperty(i, Valve.VR.ETrackedDeviceProperty.Prop_ControllerRoleHint_Int32, ref error);
            if (role2 == role)
            {
                deviceIndex = (int)i;
                SetDeviceIndex((int)i);
                break;
            }
        }
    }

    /// <summary>
    /// Both SteamVR components must be on this GameObject, because GetComponent is dereferenced
    /// without a check.
    /// </summary>
    void SetDeviceIndex(int idx)
    {
        GetComponent<SteamVR_TrackedObject>().SetDeviceIndex(idx);
        GetComponent<SteamVR_TrackedController>().SetDeviceIndex(idx);
    }

    public GameObject GetIndicator(IndicatorId id)
    {
        return _indicators.GetIndicator(id);
    }

    public void ShowIndicator(IndicatorId id, bool show)
    {
        _indicators.ShowIndicator(id, show);
    }

    public void ClearIndicators()
    {
        _indicators.ClearIndicators();
    }

    /// <summary>
    /// Runs at the physics rate so that Time.fixedDeltaTime matches the interval between samples in
    /// the velocity calculation.
    /// </summary>
    void FixedUpdate()
    {
        var system = Valve.VR.OpenVR.System;
        if (system == null)
        {
            return;
        }

        uint c_index = (uint)deviceIndex;
        // The state struct's size is passed so OpenVR knows how much to fill. A failed read
        // returns early and leaves the velocity unchanged.
        if (!system.GetControllerState(c_index, ref _state, (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(Valve.VR.VRControllerState_t))))
        {
            return;
        }


        // update touchpad vel.
        ulong touchMask = 1ul << (int)Valve.VR.EVRButtonId.k_EButton_Axis0;
        // Velocity is tracked only while the pad is touched and not pressed down, so a click does
        // not count as a swipe.
        ulong clickMask = 1ul << (int)Valve.VR.EVRButtonId.k_EButton_SteamVR_Touchpad;
        bool isTouching = (_state.ulButtonTouched & touchMask) != 0;
        bool isClicking = (_state.ulButtonPressed & clickMask) != 0;

        if (isTouching && !isClicking)
        {
            // The first touched sample only sets the reference point.
            if (float.IsInfinity(_lastAxis.x))
            {
                _lastAxis.x = _state.rAxis0.x;
                _lastAxis.y = _state.rAxis0.y;
            }
            else
            {
                float dt = Time.fixedDeltaTime;
                Vector2 current = Vector2.zero;
                current.x = _state.rAxis0.x;
                current.y = _state.rAxis0.y;
                // For example, x moving from 0.10 to 0.12 with dt 0.02 gives a raw x velocity of
                // 1.0. With a previous filtered x of 0, LPF returns 0.5, and a second identical
                // raw value gives 0.75.
                Vector2 rawVel = (current - _lastAxis) / dt;
                _padVel = LPF(rawVel, _padVel, 0.5f);
                _lastAxis = current;
            }
        }
        else
        {
            // Lifting or clicking resets both the velocity and the sentinel, so the next touch
            // starts a new sample sequence.
            _padVel = Vector2.zero;
            _lastAxis = Vector2.positiveInfinity;
        }
    }

    /// <summary>
    /// Computes `lastY - B*(lastY - X)`, which equals `(1-B)*lastY + B*X`. When the raw velocity is
    /// exactly zero, the previous filtered value is returned unchanged.
    /// </summary>
    private Vector2 LPF(Vector2 X, Vector2 lastY, float B)
    {
        if (X.magnitude == 0)
        {
            return lastY;
        }
        return lastY - B * (lastY - X);
    }

    // Update is called once per frame
    void Update()
    {
        // Polling every frame lets a controller that is switched on later be picked up without a
        // restart.
        CheckDevice();

        if (!IsConnected())
        {
            //set default position
            if (resetPositionCounter < 5)
            {
                // The move is applied for at most 5 frames in a row, so the model settles below
                // the headset as it is on those frames.
                transform.position = DefaultPosition();
                transform.rotation = _initRotation;

                ++resetPositionCounter;
            }
        }
        else
        {
            // Resetting the counter here gives each later disconnect 5 frames of repositioning
            // again.
            resetPositionCounter = 0;
        }
    }

    /// <summary>
    /// For example, an initial position of (0.2, 1.0, 0.3) with the headset at (0, 1.6, 0) gives
    /// (0.2, 1.2, 0.3). The initial y is replaced by -0.4.
    /// </summary>
    private Vector3 DefaultPosition()
    {
        Vector3 pos = Vector3.zero;
        pos.x = _initPosition.x;
        pos.y = -0.4f;
        pos.z = _initPosition.z;
        return HMDTransform.position + pos;
    }

    /// <summary>
    /// This only means that an index was assigned. It says nothing about whether the device is
    /// currently connected.
    /// </summary>
    public bool DeviceFound()
    {
        return deviceIndex != -1;
    }

    /// <summary>
    /// Checks DeviceFound first, so a device that was never found counts as disconnected without
    /// querying OpenVR.
    /// </summary>
    public bool IsConnected()
    {
        if (!DeviceFound())
        {
            return false;
        }
        return Valve.VR.OpenVR.System.IsTrackedDeviceConnected((uint)deviceIndex);
    }
}
