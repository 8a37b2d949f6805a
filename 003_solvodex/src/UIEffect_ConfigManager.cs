/*
 * Inspector-editable holder for fade and pop animation settings, grouped into two serializable
 * classes. Start and Update are empty, so the component only carries values.
 */
using UnityEngine;

public class UIEffect_ConfigManager : MonoBehaviour {

    public bool Active = true;
    /// <summary>
    /// Marked serializable so Unity shows and saves these nested settings in the inspector.
    /// </summary>
    [System.Serializable]
    public class Config_Fade
    {
        public AnimationCurve FadeInCurve = AnimationCurve.Linear(0, 0, 1, 1);
        public AnimationCurve FadeOutCurve = AnimationCurve.Linear(0, 0, 1, 1);
        public float Duration = 1.0f; //DptMode退出时長、或fade時長
    }

    [System.Serializable]
    public class Config_Pop
    {
        //DPTMode主画面引出动画参数
        public float AnmDuration = 0.1f;
        public float AnmDistance = 20f;
        public float ResponseDelay = 0.05f;
        public AnimationCurve AnmEnterCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        public AnimationCurve AnmExitCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    }    

    public Config_Fade FadeParameters = new Config_Fade();
    public Config_Pop PopParameters = new Config_Pop();

    void Start () {
        
    }
	
	void Update () {
        
    }   
}
