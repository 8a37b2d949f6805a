/*
 * Tracks which FocusController has focus and swaps their fades when focus changes. Its public
 * fields hold the curve, dim color, slide distance, duration and facing target that controllers
 * read.
 */
using UnityEngine;


/// <summary>
/// 初始化3DUI移动至指定位置(録画、リモコン、選択画面)、更改用户操作焦点并移动
/// </summary>
public class FocusManager : MonoBehaviourSingleton<FocusManager>
{
    private FocusController _current;
    public AnimationCurve FadeCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public bool AlwaysFaceTarget = true;      //确保子UI始终面向目标位置
    public Vector3 TargetPosition = new Vector3(0, 0, 0);

    public float FadeDelta = 200;
    public Color DimColor = Color.grey;
    public float Duration = 0.2f; //初始化UI移动时间，单位s

    public FocusController Current
    {
        get { return _current; }
    }

    void Start()
    {

    }

    void OnEnable()
    {
    }


    public void SetFocus(FocusController obj)
    {

        // Refocusing the current item does nothing, so repeated pointer entries don't restart its
        // fade.
        if (_current == obj)
        {
            return;
        }
        // Unity's bool check, which is false for null or a destroyed controller.
        if (_current)
        {
            _current.StartFadeIn();
        }
        _current = obj;
        _current.StartFadeOut();
    }
}
