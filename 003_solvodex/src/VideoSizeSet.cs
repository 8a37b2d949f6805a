/*
 * Sets the curtain to Large, Medium or Small through three named buttons. Each click calls
 * CurtainManager.SwitchCurtainSize. The selected button is kept in step with the curtain's current
 * scale whenever the panel is enabled.
 */
using UnityEngine;
using solvodex;

public class VideoSizeSet : VideoSetBtns
{
	protected override void Start()
	{
		base.Start();
		// Unity runs OnEnable before Start, so on first activation this Large selection replaces
		// the one OnEnable set.
		UpdateBtnLockState(transform.Find("Large").GetComponent<SolvodexUISimpleButton>());
	}

	private void OnEnable()
	{
		
		// The enum name must match a child button's name, e.g. Medium finds the child "Medium".
		string btnName= MonoBehaviourSingleton<CurtainManager>.Instance.currentCurtainScale.ToString();
        Debug.Log("btn Name is " + btnName);
		UpdateBtnLockState(transform.Find(btnName).GetComponent<SolvodexUISimpleButton>());
	}

	//幕布大小调整
	protected override void InitBtnClickHandler(SolvodexUISimpleButton btn)
    {
        switch (btn.name)
		{
			case "Large":
				btn.OnClick += OnFullScreenClick;
				break;
			case "Medium":
				btn.OnClick += On100ScreenClick;
				break;
			case "Small":
				btn.OnClick += On80ScreenClick;
				break;
		}
	}

	void OnFullScreenClick()
	{
		MonoBehaviourSingleton<CurtainManager>.Instance.SwitchCurtainSize(CurtainManager.CurtainScale.Large);
	}

	void On100ScreenClick()
	{
		MonoBehaviourSingleton<CurtainManager>.Instance.SwitchCurtainSize(CurtainManager.CurtainScale.Medium);
	}

	void On80ScreenClick()
	{
		MonoBehaviourSingleton<CurtainManager>.Instance.SwitchCurtainSize(CurtainManager.CurtainScale.Small);
	}
}
