using UnityEngine;
using solvodex;

/// <summary>
/// Shows and hides the gaze cursor in the cinema. SetCursorState sets whether it shows;
/// ShowCursor shows it for a while (a button under the gaze) and RestoreCursor or
/// RefreshCursorState put it back to that setting.
/// </summary>
public class CursorManager : MonoBehaviourSingleton<CursorManager>
{
    private bool _cursorState;

    public void SetCursorState(bool show)
    {
        _cursorState = show;
        ApplyCursorState(show);
    }

    public void ShowCursor()
    {
        ApplyCursorState(true);
    }

    public void RestoreCursor()
    {
        ApplyCursorState(_cursorState);
    }

    public void RefreshCursorState()
    {
        ApplyCursorState(_cursorState);
    }

    private void ApplyCursorState(bool show)
    {
        GazeCursor cursor = MonoBehaviourSingleton<GazeCursor>.Instance;
        if (cursor != null)
        {
            cursor.enabled = show;
        }
    }
}
