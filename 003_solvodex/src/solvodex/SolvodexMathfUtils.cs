/*
 * Math helpers for the UI: a quaternion-to-Euler conversion in radians, mapping the current
 * pointer onto a transform's local plane, formatting seconds as hh:mm:ss, and linear rescaling
 * between ranges. The helpers are independent of each other. The pointer helper relies on
 * InputManager and, when a PCInputModule is active, on Camera.main.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using solvodex;

namespace solvodex
{
    public static class SolvodexMathfUtils
    {
        /// <summary>
        /// 把四元数转化为欧拉角
        /// </summary>
        public static Vector3 Solvodex_GetEulerAngles(this Quaternion unityQuat)
        {
            // Decomposes the conjugate instead of the rotation itself; for a unit quaternion the
            // conjugate is the inverse, so the angles describe the inverse rotation.
            Quaternion quaternion = new Quaternion(-unityQuat.x, -unityQuat.y, -unityQuat.z, unityQuat.w);
            Vector3 eularAngles;

            float x = quaternion.x;
            float y = quaternion.y;
            float z = quaternion.z;
            float w = quaternion.w;

            float ww = w * w;
            float yy = y * y;
            float xx = x * x;
            float zz = z * z;

            // split is the sine of the x angle. Near ±1 the y and z axes line up, so y is fixed at
            // 0, x is set to exactly ±π/2 instead of calling Asin, and the remaining turn goes
            // into z.
            float split = 2 * (w * x - y * z);
            if (split < -0.9999999F)
            {
                eularAngles.y = 0;
                eularAngles.x = -Mathf.PI / 2;
                eularAngles.z = Mathf.Atan2(2 * (w * z - y * x), ww + xx - yy - zz); // rad
            }
            else if (split > 0.9999999F)
            {
                eularAngles.y = 0;
                eularAngles.x = Mathf.PI / 2;
                eularAngles.z = Mathf.Atan2(2 * (w * z - y * x), ww + xx - yy - zz); // rad

            }
            else
            {
                // General case; all three results are in radians, unlike Unity's eulerAngles,
                // which uses degrees.
                eularAngles.y = Mathf.Atan2(2 * (w * y + x * z), ww + zz - yy - xx); // rad
                eularAngles.x = Mathf.Asin(split); // rad
                eularAngles.z = Mathf.Atan2(2 * (w * z + y * x), ww + yy - xx - zz); // rad

            }

            return eularAngles;
        }

        /// <summary>
        /// unity 射线 坐标转换
        /// </summary>
        public static Vector3 Solvodex_EventPointerWorldPosition2Local(Transform transform)
        {
            // Returns the zero vector when there is no current pointer.
            PointerEventData pointerData = InputManager.GetCurrentPointerData();

            if (pointerData == null)
                return new Vector3();

            Vector2 dir;

            // With PCInputModule, the screen position is projected into the RectTransform through
            // Camera.main. Otherwise the world point of the pointer's current raycast is moved
            // into local space, and storing it in a Vector2 drops its z.
            if (EventSystem.current.currentInputModule as PCInputModule)
            {

                RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.GetComponent<RectTransform>(), pointerData.position, Camera.main, out dir);

            }
            else
            {
                Matrix4x4 curMatrix = transform.worldToLocalMatrix;

                dir = curMatrix.MultiplyPoint(pointerData.pointerCurrentRaycast.worldPosition);
            }


            return new Vector3(dir.x, dir.y, 0f);
        }

        /// <summary>
        /// read time in seconds, output 00:00:00 
        /// </summary>
        public static string Solvodex_GetTimeStringFromSeconds(int totalSeconds)
        {
            string tmpString = string.Empty;
            // 3725 seconds gives 1 hour, 2 minutes and 5 seconds, printed as "01:02:05"; hours do
            // not wrap, so 360000 prints "100:00:00".
            int hour = totalSeconds / 3600;
            int minute = (totalSeconds % 3600) / 60;
            int second = totalSeconds % 60;

            if (hour < 10)
            {
                tmpString = tmpString + "0" + hour.ToString() + ":";
            }
            else
            {
                tmpString = tmpString + hour.ToString() + ":";
            }

            if (minute < 10)
            {
                tmpString = tmpString + "0" + minute.ToString() + ":";
            }
            else
            {
                tmpString = tmpString + minute.ToString() + ":";
            }

            if (second < 10)
            {
                tmpString = tmpString + "0" + second.ToString();
            }
            else
            {
                tmpString = tmpString + second.ToString();
            }

            return tmpString;
        }

        /// <summary>
        /// The cast truncates toward zero, so 59.9 prints "00:00:59".
        /// </summary>
        public static string Solvodex_GetTimeStringFromSeconds(float totalSeconds)
        {
            return Solvodex_GetTimeStringFromSeconds((int)totalSeconds);
        }

        #region 数值区间变换工具
        /// <summary>
        /// Clamps value to 0..from, scales it by to/from, then clamps to 0..to. For example, 50
        /// mapped from 200 to 100 gives 25, while 250 is first clamped to 200 and gives 100.
        /// </summary>
        public static float Solvodex_AdjustRange(this float value, int from, int to)
        {
            value = Mathf.Clamp(value, 0, from);

            float res = value * to / from;

            res = Mathf.Clamp(res, 0, to);

            return res;
        }

        /// <summary>
        /// Runs the float version and truncates the result, so 3 mapped from 4 to 10 gives 7.5 and
        /// then 7.
        /// </summary>
        public static int Solvodex_AdjustRange(this int value, int from, int to)
        {
            return (int)(Solvodex_AdjustRange(value * 1f, from, to));
        }
        #endregion
    }
}
