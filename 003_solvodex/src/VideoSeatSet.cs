using UnityEngine;
using solvodex;

public class VideoSeatSet : VideoSetBtns
{
	//初始化时候对按钮赋予不同的回调
	protected override void InitBtnClickHandler(SolvodexUISimpleButton btn)
	{
		switch (btn.name)
		{
			case "line_3":
				// Each row button moves the viewer to its seat line.
				btn.OnClick += () => MonoBehaviourSingleton<SwitchSeat>.Instance.SwitchToLine(SeatLine.line_3);
				break;
			case "line_5":
				btn.OnClick += () => MonoBehaviourSingleton<SwitchSeat>.Instance.SwitchToLine(SeatLine.line_5);
				break;
			case "line_7":
				btn.OnClick += () => MonoBehaviourSingleton<SwitchSeat>.Instance.SwitchToLine(SeatLine.line_7);
				break;
		}
	}
}
