/*
 * Switches among four child panels, held in static state, and keeps three selector tabs
 * highlighted to match. Start collects the panels, and the first Update shows _curtype's panel and
 * fills the tabs. _localmanager is public and is not filled here, so it must hold at least three
 * entries before that first Update. Because _bFirstRun and the other fields are static, the setup
 * runs once for all instances.
 */
using UnityEngine;

internal class LocalWindowManager : MonoBehaviour {
    private static GameObject[] _windows;
    public static LocalManager[] _localmanager;
    private static bool _bFirstRun = true;
    private static ManagerType _curtype = ManagerType.WINDOW_FILE;

    public static void ActiveWindow(ManagerType winType) {
        _curtype = winType;
        foreach (GameObject obj2 in _windows) {
            obj2.SetActive(false);
        }
        // The enum value is used directly as an index into the array built in Start, so its
        // numeric values must match that order (order, app, file, cloud).
        _windows[(int) winType].SetActive(true);
    }

    private void GenerateLocalManager() {
        Debug.Log(" GenerateLocalManager localmanager size: " + _localmanager.Length);
        ManagerData data = new ManagerData {
            title = LocalStrings.Instance().Get(0x348b),
            type = ManagerType.WINDOW_ORDER
        };
        _localmanager[0].ItemData = data;
        // A tab is highlighted when its type equals the currently shown panel type.
        _localmanager[0].OnSelect(data.type == _curtype);
        // Each lambda captures a fixed index, so a tab click only changes the highlight and does
        // not call ActiveWindow.
        _localmanager[0].OnClick = () => OnLocalManagerSelect(0);
        ManagerData data2 = new ManagerData {
            title = LocalStrings.Instance().Get(0x348d),
            type = ManagerType.WINDOW_APP
        };
        _localmanager[1].ItemData = data2;
        _localmanager[1].OnSelect(data2.type == _curtype);
        _localmanager[1].OnClick = () => OnLocalManagerSelect(1);
        ManagerData data3 = new ManagerData {
            title = LocalStrings.Instance().Get(0x348c),
            type = ManagerType.WINDOW_FILE
        };
        _localmanager[2].ItemData = data3;
        _localmanager[2].OnSelect(data3.type == _curtype);
        _localmanager[2].OnClick = () => OnLocalManagerSelect(2);
    }

    public static void OffsetAppListLastPage() {
        // Index 1 is AppScrollControl in the array built in Start.
        _windows[1].GetComponent<AppScrollWindow>().GenetateLastPage();
        OnLocalManagerSelect(1);
    }

    public static void OnLocalManagerSelect(int index) {
        _localmanager[index].OnSelect(true);
        if (index == 0) {
            _localmanager[1].OnSelect(false);
            _localmanager[2].OnSelect(false);
        } else if (index == 1) {
            _localmanager[0].OnSelect(false);
            _localmanager[2].OnSelect(false);
        } else {
            _localmanager[0].OnSelect(false);
            _localmanager[1].OnSelect(false);
        }
    }

    private void Start() {
        _windows = new GameObject[] { base.transform.Find("OrderScrollControl").gameObject, base.transform.Find("AppScrollControl").gameObject, base.transform.Find("FileScrollManager").gameObject, base.transform.Find("CloudAppScroll").gameObject };
    }

    protected virtual void Update() {
        // Deferred to Update so it runs after this object's Start has filled _windows.
        if (_bFirstRun) {
            ActiveWindow(_curtype);
            _bFirstRun = false;
            this.GenerateLocalManager();
            // From here on, the first two tabs no longer receive raycasts.
            _localmanager[0].raycastTarget = false;
            _localmanager[1].raycastTarget = false;
        }
    }
}
