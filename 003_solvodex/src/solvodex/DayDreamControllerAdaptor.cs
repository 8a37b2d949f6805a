/*
 * Wraps the right-hand controller from GarvovelControllerManager in a static interface, together
 * with the AndroidServiceControllerProvider calls for handedness, device name, addresses and yaw
 * reset. Each state property reads RightController again and checks isDayDreamConnected first, so
 * when nothing is connected the result is false, Vector3.zero, Vector2.zero or
 * Quaternion.identity, and callers need no null checks. The provider-backed members call the
 * provider with no connection check. ResetMacAddress also writes the new binding to an XML file
 * under the persistent data path.
 */
using System.IO;
using UnityEngine;
using garvovel;
using System.Collections.Generic;
namespace solvodex{
	/// <summary>
	/// Static wrapper over the right-hand garvovel controller. When it is missing or not connected,
	/// every state reads as neutral: false, zero or identity.
	/// </summary>
	public static class DayDreamControllerAdaptor
	{
        /// <summary>
        /// If true, user start dayDream Tutorial
        /// </summary>
        public static bool onGoingTutorial = false;

        /// <summary>
        /// Read on every access, not cached, so a controller that the manager swaps in is used at
        /// once.
        /// </summary>
        private static GarvovelController _garvovel
        {
            get { return GarvovelControllerManager.RightController; }
        }

        public static bool isDayDreamConnected
        {
            get
            {
                // True only when a controller exists and its state is Connected; Connecting,
                // Disconnected and Error all give false.
                return null!=_garvovel?(_garvovel.ConnectionState == garvovel.GarvovelConnectionState.Connected ? true : false):false;
            }
        }

        public static DayDreamConnectionState dayDreamState
        {
            get
            {
                // A missing controller, or a state not listed below, also maps to Error, so Error
                // can mean that there is no controller.
                if (null != _garvovel)
                {
                    switch(_garvovel.ConnectionState)
                    {
                        case garvovel.GarvovelConnectionState.Error:
                            return DayDreamConnectionState.Error;
                        case garvovel.GarvovelConnectionState.Connected:
                            return DayDreamConnectionState.Connected;
                        case garvovel.GarvovelConnectionState.Disconnected:
                            return DayDreamConnectionState.Disconnected;
                        case garvovel.GarvovelConnectionState.Connecting:
                            return DayDreamConnectionState.Connecting;
                    }
                }
                return DayDreamConnectionState.Error;
            }
        }

        public static bool isDayDreamModule
        {
            get
            {
                // True only when connected and the controller's current input module is Point;
                // otherwise false.
                return isDayDreamConnected ? _garvovel.curModule == GarvovelInputModuleManager.InputType.Point : false;
            }
        }
            

        public static Quaternion Orientation
        {
            get
            {
                // Quaternion.identity stands for no rotation whenever the controller is not
                // connected.
                return isDayDreamConnected?_garvovel.Orientation:Quaternion.identity;
            }
        }

        public static Vector3 Gyro
        {
            get
            {
                return isDayDreamConnected?_garvovel.Gyro:Vector3.zero;
            }
        }


        public static Vector3 Accel
        {
            get
            {
                return isDayDreamConnected?_garvovel.Accel:Vector3.zero;
            }
        }


        public static bool IsTouching
        {
            get
            {
                return isDayDreamConnected?_garvovel.IsTouching:false;
            }
        }

        public static bool TouchDown
        {
            get
            {
                return isDayDreamConnected?_garvovel.TouchDown:false;
            }
        }

        public static bool TouchUp
        {
            get
            {
                return isDayDreamConnected?_garvovel.TouchUp:false;
            }
        }


        public static Vector2 TouchPos
        {
            get
            {
                return isDayDreamConnected?_garvovel.TouchPos:Vector2.zero;
            }
        }

        public static bool Recentered
        {
            get
            {
                return isDayDreamConnected?_garvovel.Recentered:false;
            }
        }


        public static bool TriggerButton
        {
            get
            {
                return isDayDreamConnected?_garvovel.TriggerButton:false;
            }
        }
            
        /// <summary>
        /// The Down and Up variants pass the controller's values through, and they read false
        /// whenever it is not connected.
        /// </summary>
        public static bool TriggerButtonDown
        {
            get
            {
                return isDayDreamConnected?_garvovel.TriggerButtonDown:false;
            }
        }


        public static bool TriggerButtonUp
        {
            get
            {
                return isDayDreamConnected?_garvovel.TriggerButtonUp:false;
            }
        }


        public static bool AppButton
        {
            get
            {
                return isDayDreamConnected?_garvovel.AppButton:false;
            }
        }


        public static bool AppButtonDown
        {
            get
            {
                return isDayDreamConnected?_garvovel.AppButtonDown:false;
            }
        }


        public static bool AppButtonUp
        {
            get
            {
                return isDayDreamConnected?_garvovel.AppButtonUp:false;
            }
        }


        public static bool HomeButton
        {
            get
            {
                return isDayDreamConnected?_garvovel.HomeButton:false;
            }
        }


        public static bool HomeButtonDown
        {
            get
            {
                return isDayDreamConnected?_garvovel.HomeButtonDown:false;
            }
        }

        public static bool HomeButtonUp
        {
            get
            {
                return isDayDreamConnected?_garvovel.HomeButtonUp:false;
            }
        }

        public static bool ReturnButton
        {
            get
            {
                return isDayDreamConnected?_garvovel.ReturnButton:false;
            }
        }

        public static bool ReturnButtonDown
        {
            get
            {
                return isDayDreamConnected?_garvovel.ReturnButtonDown:false;
            }
        }

        public static bool ReturnButtonUp
        {
            get
            {
                return isDayDreamConnected?_garvovel.ReturnButtonUp:false;
            }
        }
        public static bool TouchGestureLeft
        {
            get
            {
                return isDayDreamConnected?_garvovel.TouchGestureLeft:false;
            }
        }

        public static bool TouchGestureRight
        {
            get
            {
                return isDayDreamConnected?_garvovel.TouchGestureRight:false;
            }
        }

        public static bool TouchGestureUp
        {
            get
            {
                return isDayDreamConnected?_garvovel.TouchGestureUp:false;
            }
        }

        public static bool TouchGestureDown
        {
            get
            {
                return isDayDreamConnected?_garvovel.TouchGestureDown:false;
            }
        }

        public static string ErrorDetails
        {
            get
            {
                // Checks only for null, so a controller that is present but not connected still
                // reports its own error details.
                return null!=_garvovel?_garvovel.ErrorDetails:"There is no controller";
            }
        }

        public static int Handedness
        {
            get
            {
                // The provider's handedness value is cast to int; the setter passes the int on
                // unchanged.
                return (int)garvovel.AndroidServiceControllerProvider.GetHandedness();
            }

            set
            {
                garvovel.AndroidServiceControllerProvider.SetHandedness(value);
            }
        }

        public static string GetDeviceName()
        {
            return garvovel.AndroidServiceControllerProvider.GetDeviceName();
        }

        public static string GetMacAddress(int index)
        {
            return garvovel.AndroidServiceControllerProvider.GetMacAddress(index);
        }

        /// <summary>
        /// The name goes only into the file and is not sent to the provider. The saved list holds
        /// this one controller, with the handedness read from the provider at the time of the call.
        /// </summary>
        public static void ResetMacAddress(int index, string name, string macAddress)
        {
            garvovel.AndroidServiceControllerProvider.ResetMacAddress(index, macAddress);
            List<SolvodexControllerInfo> lstSolvodexControllerInfo = new List<SolvodexControllerInfo>();
            string file_path = Path.Combine(Application.persistentDataPath,"SolvodexControllerInfo.xml");
            SolvodexControllerInfo solvodexControllerInfo = new SolvodexControllerInfo();
            solvodexControllerInfo.Name = name;
            solvodexControllerInfo.Addr = macAddress;
            solvodexControllerInfo.Handedness = Handedness;
            lstSolvodexControllerInfo.Add(solvodexControllerInfo);
            XmlSerializer.SaveToXml(file_path,lstSolvodexControllerInfo,typeof(List<SolvodexControllerInfo>), string.Empty);
        }

        public static void ResetControllerYawRotation()
        {
            // Resets the yaw for both hands, although the state properties above read only the
            // right controller.
            garvovel.AndroidServiceControllerProvider.ResetRightYawRotation();
            garvovel.AndroidServiceControllerProvider.ResetLeftYawRotation();

        }

        public static void GetControllerYawRotation()
        {
            garvovel.AndroidServiceControllerProvider.GetRightYawRotation();
            garvovel.AndroidServiceControllerProvider.GetRightYawRotation();
        }
	}
}
