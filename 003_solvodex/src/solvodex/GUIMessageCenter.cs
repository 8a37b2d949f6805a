using System.Collections.Generic;
using System.Threading;

namespace solvodex
{
    /// <summary>
    /// Process-wide message bus. Handlers are registered per MessageType on the main thread. A
    /// message posted on the main thread reaches them at once; one posted from another thread (a
    /// device callback) is handed to the main loop and reaches them there, in the order posted.
    /// </summary>
    public class GUIMessageCenter
    {
        private static readonly GUIMessageCenter _instance = new GUIMessageCenter();

        private readonly Dictionary<MessageType, MessageHandler> _handlers = new Dictionary<MessageType, MessageHandler>();
        private SynchronizationContext _mainThread;

        public static GUIMessageCenter GetInstance()
        {
            return _instance;
        }

        public void RegisterGUIMessageHandler(MessageType type, MessageHandler handler)
        {
            if (_mainThread == null)
            {
                _mainThread = SynchronizationContext.Current;
            }
            MessageHandler current;
            _handlers.TryGetValue(type, out current);
            _handlers[type] = current + handler;
        }

        public void UnRegisterGUIMessageHandler(MessageType type, MessageHandler handler)
        {
            MessageHandler current;
            if (_handlers.TryGetValue(type, out current))
            {
                _handlers[type] = current - handler;
            }
        }

        public void PostGUIMessage(MessageBase message)
        {
            if (_mainThread == null || SynchronizationContext.Current == _mainThread)
            {
                Deliver(message);
            }
            else
            {
                _mainThread.Post(state => Deliver(message), null);
            }
        }

        private void Deliver(MessageBase message)
        {
            MessageHandler handler;
            if (_handlers.TryGetValue(message.messageID, out handler) && handler != null)
            {
                handler(message);
            }
        }
    }
}
