/*
 * Base for setting panels made of child buttons where one choice is shown as selected. Start gives
 * every button a handler that locks only that button, then lets the subclass attach its own action
 * by button name.
 */
using UnityEngine;
using solvodex;

public abstract class VideoSetBtns : MonoBehaviour
{
    SolvodexUISimpleButton[] _setBtns;

    SolvodexUISimpleButton[] setBtns
    {
        get
        {
            // Collected once, including inactive children, so buttons activated later are still
            // covered.
            if (_setBtns == null)
                _setBtns = transform.GetComponentsInChildren<SolvodexUISimpleButton>(true);
            return _setBtns;
        }
    }

    //初始化时候对按钮赋予不同的回调
    protected abstract void InitBtnClickHandler(SolvodexUISimpleButton btn);

    protected virtual void Start()
    {
        //加按钮赋予不同的回调
        for (int i = 0; i < setBtns.Length; i++)
        {
            var btn = setBtns[i];
            // btn is declared inside the loop, so each lambda captures its own button. The lock
            // handler is added before the subclass handler, so it runs first.
            btn.OnClick += () => UpdateBtnLockState(btn);

            InitBtnClickHandler(btn);
        }
    }

    public void UpdateBtnLockState(SolvodexUISimpleButton toLock)
    {
        foreach (SolvodexUISimpleButton each in setBtns)
        {
            // Only the given button ends up locked. A null or unknown button leaves all of them
            // unlocked.
            bool toLockIt = each == toLock;
            each.SetLock(toLockIt);
        }
    }
}
