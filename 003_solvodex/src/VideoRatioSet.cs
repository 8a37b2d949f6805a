/*
 * Sets the video aspect ratio from three named child buttons. Each click sets the adapter's
 * RatioType and the curtain's ratio to the same value, keeping the player and the screen in step.
 * The base class also locks whichever button was clicked.
 */
using UnityEngine;
using solvodex;

public class VideoRatioSet : VideoSetBtns
{
	//初始化时候对按钮赋予不同的回调
	protected override void InitBtnClickHandler(SolvodexUISimpleButton btn)
	{
		// Buttons with other names get only the base class's lock behaviour.
		switch (btn.name)
		{
			case "Default":
				btn.OnClick += OnClickDefaultRatio;
				break;
			case "_4T3":
				btn.OnClick += OnClick4T3Ratio;
				break;
			case "_16T9":
				btn.OnClick += OnClick16T9Ratio;
				break;
		}
	}

	void OnClickDefaultRatio()
	{
		MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.RatioType = VideoRatioType.Default;
		MonoBehaviourSingleton<CurtainManager>.Instance.SetCurtainRatio(VideoRatioType.Default);            //同步屏幕比例
	}

	void OnClick4T3Ratio()
	{
		MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.RatioType = VideoRatioType._4T3;
		MonoBehaviourSingleton<CurtainManager>.Instance.SetCurtainRatio(VideoRatioType._4T3);
	}

	void OnClick16T9Ratio()
	{
		MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.RatioType = VideoRatioType._16T9;
		MonoBehaviourSingleton<CurtainManager>.Instance.SetCurtainRatio(VideoRatioType._16T9);
	}
}
