using solvodex;
using UnityEngine;

namespace garvovel
{
    /// <summary>
    /// Hands out the right-hand controller while one is connected; null otherwise, which the
    /// callers read as "no controller". The controller reads its provider once a frame, at the
    /// frame's first call, and a change of its connection is posted to the launcher.
    /// </summary>
    public static class GarvovelControllerManager
    {
        private static readonly GarvovelController _right = new GarvovelController(new AndroidServiceControllerProvider());
        private static int _readFrame = -1;

        public static GarvovelController RightController
        {
            get
            {
                if (_readFrame != Time.frameCount)
                {
                    _readFrame = Time.frameCount;
                    GarvovelConnectionState last = _right.ConnectionState;
                    _right.Update();
                    if (last != _right.ConnectionState)
                    {
                        MessageSolvodexControllerStateChange message = new MessageSolvodexControllerStateChange();
                        message.messageID = MessageType.DPNCONTROLLER_STATE_CALLBACK;
                        message.type = (DayDreamConnectionState)(int)_right.ConnectionState;
                        GUIMessageCenter.GetInstance().PostGUIMessage(message);
                    }
                }
                return _right.ConnectionState != GarvovelConnectionState.Disconnected ? _right : null;
            }
        }
    }
}
