/*
 * Runs a step-by-step VR tutorial: it picks the display language from the command line, wires
 * every tracked controller's button and laser-pointer events to its handlers, and shows one
 * tutorial page at a time. Per-frame updates and controller input go to the current page only
 * while the app is running. A page change fades out, swaps the page, fades back in, and then
 * accepts input again. Trigger clicks on the prev/next buttons change pages. Other clicks go to
 * whatever object the pointer is over, or else to the current page.
 */
using System.Collections.Generic;
using UnityEngine;

public class App : MonoBehaviour {
	//UI Pages order
	public int StartPage;

	public Transition _transition;
	public UI_Guide _guide;
	public UI_Popup _popup;
	public UI_Button _prevBtn;
	public UI_Button _nextBtn;
	public Transform _uiRoot;

	public PolarisController _LeftControllerModel;
	public PolarisController _RightControllerModel;

	public float PolarisATorrelance = 0.3f;
	public static PolarisLanguage _PolarisLanguage;

	/// <summary>
	/// Runs once, before App is first used. Element 0 of GetCommandLineArgs is the program itself,
	/// so element 1 is the first user argument: "-en" selects English, while no argument, "-cn" or
	/// anything else selects Chinese.
	/// </summary>
	static App()
	{
		string[] sysArgs = System.Environment.GetCommandLineArgs();

		if (sysArgs.Length < 2)
		{
			_PolarisLanguage = PolarisLanguage.Chinese;
			return;
		}
		
		switch (sysArgs[1])
		{
			case "-cn":
				_PolarisLanguage = PolarisLanguage.Chinese;
				break;
			case "-en":
				_PolarisLanguage = PolarisLanguage.English;
				break;
			default:
				_PolarisLanguage = PolarisLanguage.Chinese;
				break;
		}
	}

	public enum PolarisLanguage
	{
		/// <summary>
		/// Chinese is 0 and English is 1; None is never assigned here, and the language switches
		/// elsewhere leave it unhandled.
		/// </summary>
		None = -1,

		Chinese,
		English,
	}
	private int _pageIdx = 0;

	public float _transitionDuration = 1;
	private List<TutorialPage> _tutorialPages = new List<TutorialPage>();
	
	private enum AppState
	{
		AS_RUNNING,
		AS_TRANSITION,
	}

	/// <summary>
	/// Starts as AS_RUNNING because that is the enum's zero value, so input is accepted from the
	/// first frame.
	/// </summary>
	private AppState _state;

	/// <summary>
	/// A value type, so fields must be written through the array element (as the pointer handlers
	/// do); writing to a local copy would not update the array.
	/// </summary>
	struct ControllerState
	{
		public PolarisController polarisController;
		public SteamVR_TrackedController steamVRController;
		public SteamVR_LaserPointer pointer;
		public Transform target;
	}


	private ControllerState[] _controllerStates;
    // Use this for initialization
    void Start () {
		//Initialize

		SteamVR_TrackedController[] svrControllers = GetComponentsInChildren<SteamVR_TrackedController>();
		
		// Holds one entry per SteamVR_TrackedController found under this object; handlers find the
		// entry from the event's controllerIndex.
		_controllerStates = new ControllerState[svrControllers.Length];
		for (int i = 0; i < svrControllers.Length; ++i)
		{
			_controllerStates[i].polarisController = svrControllers[i].GetComponent<PolarisController>();
			_controllerStates[i].steamVRController = svrControllers[i];
			_controllerStates[i].pointer = svrControllers[i].GetComponent<SteamVR_LaserPointer>();
			_controllerStates[i].target = null;
			RegisterHandlers(_controllerStates[i]);
		}

		_pageIdx = StartPage;

 		_tutorialPages.Add(new TutorialPage_1(this));
 		_tutorialPages.Add(new TutorialPage_2(this));
 		_tutorialPages.Add(new TutorialPage_3(this));
		_tutorialPages.Add(new TutorialPage_4(this));
 		_tutorialPages.Add(new TutorialPage_5_1(this));
		_tutorialPages.Add(new TutorialPage_5_1_0(this));
		_tutorialPages.Add(new TutorialPage_5_2(this));
        _tutorialPages.Add(new TutorialPage_5_3(this));
        _tutorialPages.Add(new TutorialPage_5_4(this));
        _tutorialPages.Add(new TutorialPage_6(this));
        _tutorialPages.Add(new TutorialPage_7_1(this));
		_tutorialPages.Add(new TutorialPage_7_2(this));
		_tutorialPages.Add(new TutorialPage_8(this));
        _tutorialPages.Add(new TutorialPage_9(this));


        // StartPage must be a valid index into the fourteen pages added above, or this indexing
        // throws.
        _tutorialPages[_pageIdx].OnActive();
        _guide.SetPage(_pageIdx);
	}

	public PolarisController GetLeftController()
	{
		return _LeftControllerModel;
	}

	public PolarisController GetRightController()
	{
		return _RightControllerModel;
	}

	private bool PageButtonVisible
	{
		get {
			// Hides the prev/next buttons on the first and last pages; with 14 pages, index 0 or
			// 13 gives false and index 5 gives true.
			return !(_pageIdx == 0 || (_pageIdx == _tutorialPages.Count - 1));
		}
	}

	private void FixedUpdate()
	{
		if (_state == AppState.AS_RUNNING)
		{
			_tutorialPages[_pageIdx].FixedUpdate();
		}
	}

	// Update is called once per frame
	void Update () {
		if (_state == AppState.AS_RUNNING)
		{
			_tutorialPages[_pageIdx].Update();
		}
	}

	public Transform UIRoot
	{
		get
		{
			return _uiRoot;
		}
	}

	public GameObject ShowPopup(UI_Popup.PopupPage page)
	{
		return _popup.Show(page);
	}

	public void HidePopup()
	{
		_popup.Hide();
	}

	public void NextPage()
	{
		if (_state != AppState.AS_RUNNING)
			return;

		// The upper bound comes from the guide's page count, e.g. index 13 with PageCount 14 gives
		// 14 >= 14, so nothing happens.
		if (_pageIdx + 1 >= _guide.PageCount)
		{
			//Already end
			return;
		}

		//Request next page
		SetPage(_pageIdx + 1);
	}

	public void PrevPage()
	{
		if (_state != AppState.AS_RUNNING)
			return;
		
		if (_pageIdx - 1 < 0)
		{
			//first page
			return;
		}

		//Request prev page
		SetPage(_pageIdx - 1);
	}

	public void SetPage(int idx)
	{
		if (idx < 0 || idx >= _guide.PageCount)
			return;

		if (_state != AppState.AS_RUNNING)
			return;
			
		// Set before the fade starts so that further page requests and the input handlers are
		// ignored until the fade-in callback restores AS_RUNNING.
		_state = AppState.AS_TRANSITION;
		_transition.StartFadeOut(_transitionDuration, () => 
		{
			// The old page is deactivated only once the screen is fully faded out. The new page
			// becomes active only after fading in, so no page receives Update calls in between.
			_tutorialPages[_pageIdx].OnDeactive();

			_pageIdx = idx;
			_guide.SetPage(idx);
	
			// Evaluated after _pageIdx changes, so the visibility reflects the new page.
			_nextBtn.gameObject.SetActive(PageButtonVisible);
			_prevBtn.gameObject.SetActive(PageButtonVisible);

			_transition.StartFadeIn(_transitionDuration, () =>
			{
				_tutorialPages[_pageIdx].OnActive();

				_state = AppState.AS_RUNNING;
			});	
		});
	}

	void OnNextGuidePage()
	{
		NextPage();
	}

	void OnPrevGuidePage()
	{
		PrevPage();
	}
	
	//Register controller's handler
	private void RegisterHandlers(ControllerState state)
	{
		// Every controller registers the same handler methods; the handlers tell controllers apart
		// by the controllerIndex carried in the event arguments.
		state.steamVRController.TriggerClicked += new ClickedEventHandler(TriggerClicked);
		state.steamVRController.MenuButtonClicked += new ClickedEventHandler(MenuButtonClicked);
		state.steamVRController.SteamClicked += new ClickedEventHandler(SteamClicked);	
		state.steamVRController.PadClicked += new ClickedEventHandler(PadClicked);
		state.steamVRController.PadUnclicked += new ClickedEventHandler(PadUnClicked);
		state.steamVRController.PadTouched += new ClickedEventHandler(PadTouched);
		state.steamVRController.PadUntouched += new ClickedEventHandler(PadUnTouched);	
		state.steamVRController.Gripped += new ClickedEventHandler(Gripped);

		SteamVR_LaserPointer pointer = state.pointer;
		// Without a laser pointer the controller never gets a target, so its trigger clicks always
		// go to the current page.
		if (pointer == null)
			return;

		pointer.PointerIn += new PointerEventHandler(PointerInHandler);
		pointer.PointerOut += new PointerEventHandler(PointerOutHandler);

	}

	/// <summary>
	/// A linear search over the registered controllers; it logs and returns -1 when no controller
	/// has the given index.
	/// </summary>
	private int FindController(uint index)
	{
		for (int i = 0; i < _controllerStates.Length; ++i)
		{
			if (_controllerStates[i].steamVRController.controllerIndex == index)
				return i;
		}

		Debug.Log("Controller not found! " + index);
		return -1;
	}

	public PolarisController GetControllerByIndex(uint index)
	{
		int contorllerId = FindController(index);
		if (contorllerId == -1)
			return null;

		return _controllerStates[contorllerId].polarisController;
	}

	private void PointerInHandler(object sender, PointerEventArgs e)
	{
		int contorllerId = FindController(e.controllerIndex);
		if (contorllerId == -1)
			return;
	
		// Remembers the hovered transform so a later trigger click on this controller can be
		// routed to it.
		_controllerStates[contorllerId].target = e.target;
        e.target.SendMessage("OnPointerIn", e);
	}

	private void PointerOutHandler(object sender, PointerEventArgs e)
	{
		int contorllerId = FindController(e.controllerIndex);
		if (contorllerId == -1)
			return;

		_controllerStates[contorllerId].target = null;
        e.target.SendMessage("OnPointerOut", e);
	}
	
	/// <summary>
	/// The prev/next checks come before the state check, but PrevPage and NextPage reject requests
	/// themselves during a transition.
	/// </summary>
	private void TriggerClicked(object sender, ClickedEventArgs e)
	{
		int contorllerId = FindController(e.controllerIndex);
		if (contorllerId == -1)
			return;

		//Is prev button
		if (_controllerStates[contorllerId].target == _prevBtn.transform)
		{
			PrevPage();
			return;
		}

		//Is next button
		if (_controllerStates[contorllerId].target == _nextBtn.transform)
		{
			NextPage();
			return;
		}
		
		//If not animation playing
		if (_state != AppState.AS_RUNNING)
		{
			return;
		}
		
		//click on others
		if (_controllerStates[contorllerId].target != null)
		{
			// A hovered object takes the click instead of the page, and is notified through
			// Unity's SendMessage.
			_controllerStates[contorllerId].target.SendMessage("OnTriggerClicked", e);
		}
		else
		{
			if (_pageIdx < _tutorialPages.Count)
				_tutorialPages[_pageIdx].TriggerClicked(sender, e);
		}
	}

	/// <summary>
	/// The remaining button handlers share one pattern: they drop input during a transition and
	/// otherwise forward the event unchanged to the current page.
	/// </summary>
	private void MenuButtonClicked(object sender, ClickedEventArgs e)
	{
		if (_state != AppState.AS_RUNNING)
		{
			return;
		}

		if (_pageIdx < _tutorialPages.Count)
			_tutorialPages[_pageIdx].MenuButtonClicked(sender, e);
	}
	private void SteamClicked(object sender, ClickedEventArgs e)
	{
		if (_state != AppState.AS_RUNNING)
		{
			return;
		}

		if (_pageIdx < _tutorialPages.Count)
			_tutorialPages[_pageIdx].SteamClicked(sender, e);
	}
	private void PadClicked(object sender, ClickedEventArgs e)
	{
		if (_state != AppState.AS_RUNNING)
		{
			return;
		}

		if (_pageIdx < _tutorialPages.Count)
			_tutorialPages[_pageIdx].PadClicked(sender, e);
	}
	private void PadUnClicked(object sender, ClickedEventArgs e)
	{
		if (_state != AppState.AS_RUNNING)
		{
			return;
		}

		if (_pageIdx < _tutorialPages.Count)
			_tutorialPages[_pageIdx].PadUnClicked(sender, e);
	}

	public bool IsAButton(ClickedEventArgs e)
	{
		// True only when the touch is strictly inside a centred square; with tolerance 0.3, pad
		// (0.1, -0.2) gives true, while (0.4, 0) gives false.
		return Mathf.Abs(e.padX) < PolarisATorrelance && Mathf.Abs(e.padY) < PolarisATorrelance;
	}

	private void PadTouched(object sender, ClickedEventArgs e)
	{
		if (_state != AppState.AS_RUNNING)
		{
			return;
		}

		if (_pageIdx < _tutorialPages.Count)
			_tutorialPages[_pageIdx].PadTouched(sender, e);
	}
	private void PadUnTouched(object sender, ClickedEventArgs e)
	{
		if (_state != AppState.AS_RUNNING)
		{
			return;
		}

		if (_pageIdx < _tutorialPages.Count)
			_tutorialPages[_pageIdx].PadUnTouched(sender, e);
	}
	private void Gripped(object sender, ClickedEventArgs e)
	{
		if (_state != AppState.AS_RUNNING)
		{
			return;
		}

		if (_pageIdx < _tutorialPages.Count)
			_tutorialPages[_pageIdx].Gripped(sender, e);

	}
}
