using System.Collections.Generic;
using UnityEngine;
using solvodex;

/// <summary>
/// The stack of back-key handlers. Each window that the back key should close pushes a handler
/// when it opens; the back key, or a window's own close button through HandlePopMessage, pops the
/// newest one and calls it. A handler returns false when it had nothing left to close, and the
/// key then goes on to the next one.
/// </summary>
public class InputMessageCenter : MonoBehaviourSingleton<InputMessageCenter>
{
    private struct Entry
    {
        public InputHandlerType type;
        public InputHandler handler;
    }

    private readonly List<Entry> _handlers = new List<Entry>();

    void Update()
    {
        if (InputAdaptor.BackKeyDown)
        {
            HandlePopMessage();
        }
    }

    public void PostBackKeyHandler(InputHandlerType type, InputHandler handler)
    {
        Entry entry = new Entry();
        entry.type = type;
        entry.handler = handler;
        _handlers.Add(entry);
    }

    public void PopMessage()
    {
        if (_handlers.Count > 0)
        {
            _handlers.RemoveAt(_handlers.Count - 1);
        }
    }

    public void HandlePopMessage()
    {
        while (_handlers.Count > 0)
        {
            InputHandler handler = _handlers[_handlers.Count - 1].handler;
            _handlers.RemoveAt(_handlers.Count - 1);
            if (handler())
            {
                return;
            }
        }
    }

    public void ClrHandlerStack()
    {
        _handlers.Clear();
    }
}
