/*
 * A singleton that polls input every frame and turns states into edge events: the raycast becoming
 * empty or non-empty, the raycast target changing, and two presses within 0.4 seconds. The R key
 * also recenters the camera rig. Its static properties merge the touchscreen, arrow keys, Escape
 * and the DayDream controller into one set of back, touch, click and swipe queries. Swipe
 * distances are measured from a begin position cached in static fields.
 */
using UnityEngine;

namespace solvodex
{
    public class InputAdaptor : MonoBehaviourSingleton<InputAdaptor>
    {
        public delegate void justRaycastEmpty();

        public event justRaycastEmpty OnJustRaycastEmpty;

        public delegate void justRaycastSth();

        public event justRaycastEmpty OnJustRaycastSth;

        public delegate void RaycastThingsChanged();

        public event RaycastThingsChanged OnRaycastThingsChanged;

        public delegate void doubleClick();

        public event doubleClick OnDoubleClick;

        const float TIME_LIMIT = 0.4f;
        const float MINEULERANGLE = 70f;
        const float TOUCH_GESTURE_DISTANCE = 30f;
        const float TOUCH_GESTURE_DISTANCE_Y = 6f;

        static Vector2 _TouchBeginPos = new Vector2(0, 0);
        static Vector2 _TouchEndPos = new Vector2(0, 0);

        /// <summary>
        /// Edge detection compares each frame's state with these fields, which are updated even
        /// when no handler is subscribed.
        /// </summary>
        bool lastFrameRaycastEmpty;
        bool currentFrameRaycastEmpty;

        GameObject lastFramRaycastObj;
        GameObject currentFrameRaycastObj;

        float lastClickTime = 0;

        void Update()
        {
            handleJustRaycastEvent();
            handleDoubleClickEvent();
            handleRaycastThingsChanged();

            if (Input.GetKeyDown(KeyCode.R))
            {
                SolvodexCameraRig rig = SolvodexCameraRig.FindDevice();
                rig.Recenter();
            }
        }

        void handleJustRaycastEvent()
        {
            currentFrameRaycastEmpty = RaycastEmpty;
            // Fires only on a change; lastFrameRaycastEmpty starts false, so an empty raycast on
            // the first frame already raises OnJustRaycastEmpty.
            if (currentFrameRaycastEmpty && !lastFrameRaycastEmpty && null != OnJustRaycastEmpty)
            {
                OnJustRaycastEmpty();
            }
            else if (!currentFrameRaycastEmpty && lastFrameRaycastEmpty && null != OnJustRaycastSth)
            {
                OnJustRaycastSth();
            }
            lastFrameRaycastEmpty = currentFrameRaycastEmpty;
        }

        void handleDoubleClickEvent()
        {
            if (TouchBegin || ClickDown)
            {
                // Example: presses at 1.0 s and 1.3 s raise OnDoubleClick and reset lastClickTime
                // to 0, so a third press at 1.5 s starts a new pair instead of chaining.
                if (Time.time - lastClickTime < TIME_LIMIT)
                {
                    if (null != OnDoubleClick)
                    {
                        OnDoubleClick();
                    }
                    lastClickTime = 0;
                }
                else
                {
                    lastClickTime = Time.time;
                }
            }
        }

        void handleRaycastThingsChanged()
        {
            currentFrameRaycastObj = InputManager.GetCurrentRaycastGameObject();
            // Any change counts, including a change to or from null.
            if (lastFramRaycastObj != currentFrameRaycastObj && null != OnRaycastThingsChanged)
            {
                OnRaycastThingsChanged();
            }
            lastFramRaycastObj = currentFrameRaycastObj;
        }



        public static bool BackKeyDown
        {
            get
            {
                return Input.GetKeyDown(KeyCode.Escape) || DayDreamControllerAdaptor.ReturnButtonDown;
            }
        }

        public static bool IsLookingGround
        {
            get
            {
                Pose temp = SolvodexCameraRig.FindDevice().Sensor.GetHeadPose(0d);
                // Passes when the pitch is within 70° of straight down, i.e. euler x from 20 to
                // 160: x = 30 gives |30-90| = 60 and passes, while x = 350, a slight upward tilt,
                // gives 260 and fails.
                return Mathf.Abs(temp.orientation.eulerAngles.x - 90f) <= MINEULERANGLE;
            }
        }

        public static bool BackKeyUp
        {
            get
            {
                return Input.GetKeyUp(KeyCode.Escape) || DayDreamControllerAdaptor.ReturnButtonUp;
            }
        }

        public static bool IsTouching
        {
            get
            {
                return Input.touchCount >= 1 || DayDreamControllerAdaptor.IsTouching;
            }
        }


        public static bool TouchBegin
        {
            get
            {
                return (Input.touchCount >= 1 && Input.GetTouch(0).phase == TouchPhase.Began) || DayDreamControllerAdaptor.TouchDown;
            }
        }

        public static bool TouchEnd
        {
            get
            {
                return (Input.touchCount >= 1 && Input.GetTouch(0).phase == TouchPhase.Ended) || DayDreamControllerAdaptor.TouchUp;
            }
        }

        public static Vector2 TouchPos
        {
            get
            {
                if (Input.touchCount >= 1)
                {
                    return Input.GetTouch(0).position;
                }
                else if (DayDreamControllerAdaptor.IsTouching)
                {
                    // Controller touch coordinates are flipped as 1 - v on each axis and then
                    // scaled by the screen size, e.g. x = 0.25 on a 1920-pixel screen gives 1440.
                    return new Vector2(Screen.width * (1 - DayDreamControllerAdaptor.TouchPos.x), Screen.height * (1 - DayDreamControllerAdaptor.TouchPos.y));
                }
                else
                {
                    return new Vector2(0, 0);
                }
            }
        }

        public static bool TouchGestureLeft
        {
            get
            {
                // Left fires when a touch ends with TouchDistance_X ≤ -30, i.e. the end point lies
                // at least 30 × 25.6 = 768 pixels to the right of the begin point, since the
                // distance is begin minus current.
                return (TouchDistance_X <= -TOUCH_GESTURE_DISTANCE && TouchEnd) || DayDreamControllerAdaptor.TouchGestureLeft || Input.GetKeyDown(KeyCode.LeftArrow);
            }
        }

        public static bool TouchGestureRight
        {
            get
            {
                return (TouchDistance_X >= TOUCH_GESTURE_DISTANCE && TouchEnd) || DayDreamControllerAdaptor.TouchGestureRight || Input.GetKeyDown(KeyCode.RightArrow);
            }
        }

        public static bool TouchGestureUp
        {
            get
            {
                // Vertical thresholds are smaller, 6 × 14.4 = 86.4 pixels of travel; up fires when
                // the end y is that much above the begin y.
                return (TouchDistance_Y <= -TOUCH_GESTURE_DISTANCE_Y && TouchEnd) || DayDreamControllerAdaptor.TouchGestureUp || Input.GetKeyDown(KeyCode.UpArrow);
            }
        }

        public static bool TouchGestureDown
        {
            get
            {
                return (TouchDistance_Y >= TOUCH_GESTURE_DISTANCE_Y && TouchEnd) || DayDreamControllerAdaptor.TouchGestureDown || Input.GetKeyDown(KeyCode.DownArrow);
            }
        }

        public static Vector2 TouchBeginPos
        {
            get
            {
                if (TouchBegin)
                {
                    // The begin position is captured only when this getter runs during the frame
                    // in which TouchBegin is true, so something must read it on that frame,
                    // directly or through a distance or gesture property.
                    _TouchBeginPos = TouchPos;
                }
                return _TouchBeginPos;
            }
        }

        public static Vector2 TouchEndPos
        {
            get
            {
                if (TouchEnd)
                {
                    _TouchEndPos = TouchPos;
                }
                return _TouchEndPos;
            }
        }

        public static float TouchDistance
        {
            get
            {
                // Returns the signed value of the axis with the larger magnitude, e.g. X = -2 and
                // Y = 1 gives -2; a tie returns Y.
                return Mathf.Abs(TouchDistance_X) > Mathf.Abs(TouchDistance_Y) ? TouchDistance_X : TouchDistance_Y;
            }
        }

        public static float TouchDistance_X
        {
            get
            {
                // Without a touch, both distances are 0, so no swipe threshold can be met.
                if (!IsTouching)
                {
                    return 0;
                }
                Vector2 distance = (TouchBeginPos - TouchPos);//把像素值转换成毫米, 除以     收集的经验值
                return distance.x / 25.6f;
            }
        }
        public static float TouchDistance_Y
        {
            get
            {
                if (!IsTouching)
                {
                    return 0;
                }
                Vector2 distance = (TouchBeginPos - TouchPos);
                return distance.y / 14.4f;
            }
        }
        public static bool IsClickPressed
        {
            get
            {
                return DayDreamControllerAdaptor.TriggerButton;
            }
        }
        public static bool ClickDown
        {
            get
            {
                // A press only comes from the controller trigger, while ClickUp also accepts the
                // end of a touchscreen touch.
                return DayDreamControllerAdaptor.TriggerButtonDown;
            }
        }
        public static bool ClickUp
        {
            get
            {
                return (Input.touchCount >= 1 && Input.GetTouch(0).phase == TouchPhase.Ended) || DayDreamControllerAdaptor.TriggerButtonUp;
            }
        }
        public static bool ClickEmpty
        {
            get
            {
                // A release counts as empty when no module reports an object under the pointer at
                // that moment.
                return ClickUp && (InputManager.GetCurrentRaycastGameObject() == null);
            }
        }

        public static bool RaycastEmpty
        {
            get
            {
                return InputManager.GetCurrentRaycastGameObject() == null;
            }
        }
    }
}
