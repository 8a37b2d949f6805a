/*
 * Shows one keyboard layout at a time by matching GameObject names to KeyboardType values, and
 * passes typed text through an input manager it instantiates. AwakeKeyboard creates that input
 * manager on first use, resets to the lowercase layout, restores the special keys, clears the
 * input and remembers the source object. TurnOffKeyboard either reports OutputText through
 * OnCompleteEntry and into the source's Text, or fires OnRetun. Unless AutoClose is false, it then
 * hides everything with AllOff. Symbol mode saves the layout it replaced so that SymbolOff can
 * restore it.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class KeyboardManager : MonoBehaviour
{
	/// <summary>
	/// Each entry is shown only when its name equals the KeyboardType name given to SwitchKeyboard,
	/// for example a child named "KeyboardUpper".
	/// </summary>
	public GameObject[] Keyboards;
	/// <summary>
	/// Instantiated once as a child of this object, and its KeyboardInputManager component gets a
	/// back-reference to this manager.
	/// </summary>
	public GameObject InputManagerPrefab;
	private GameObject _keyboardInputManagerGbj;
	private KeyboardInputManager _keyboardInputManagerObj;
	public delegate void CompleteEntryCallback(string outputText);
	/// <summary>
	/// Receives OutputText when the keyboard closes with needSendDate true.
	/// </summary>
	public CompleteEntryCallback OnCompleteEntry;
	public delegate void ReturnCallback ();
	/// <summary>
	/// Invoked instead of OnCompleteEntry when the keyboard closes without sending.
	/// </summary>
	public ReturnCallback OnRetun;

	/// <summary>
	/// Set by AwakeKeyboard, and its Text component, if it has one, receives the output on
	/// completion.
	/// </summary>
	private GameObject gamesource;//游戏源

	private ComRef<GameObject> SpecialKeys;

	private ComRef<FunctionKey> CapsLockKey;

	private ComRef<FunctionKey> SymbolKey;

	private ComRef<FunctionKey> CompleteKey;

	private ComRef<key> CompleteKeyInInput;

	/// <summary>
	/// When false, TurnOffKeyboard still fires the callbacks but leaves the layouts and the input
	/// panel visible.
	/// </summary>
	public bool AutoClose = true;

	public KeyboardInputManager keyboardInputManager {
		get {
			return _keyboardInputManagerObj;
		}
	}

	keyboard.KeyboardType _currentKeyboard = keyboard.KeyboardType.KeyboardLower;
	public keyboard.KeyboardType CurrentKeyboard {
		get {
			return _currentKeyboard;
		}
		set {
			_currentKeyboard = value;
		}
	}

	/// <summary>
	/// Holds the layout that was active before SymbolOn, so SymbolOff can return to upper or lower
	/// case.
	/// </summary>
	keyboard.KeyboardType _lastKeyboard = keyboard.KeyboardType.KeyboardLower;
	public keyboard.KeyboardType LastKeyboard {
		get {
			return _lastKeyboard;
		}
		set {
			_lastKeyboard = value;
		}
	}

	// Use this for initialization
	void Start ()
	{
		checkInputInit ();
	}

	/// <summary>
	/// Does its work only on the first call, while the input object is still unset; Start and
	/// AwakeKeyboard both call it, so whichever runs first builds everything.
	/// </summary>
	void checkInputInit () {
		if (_keyboardInputManagerGbj && _keyboardInputManagerGbj)
			return;
		_keyboardInputManagerGbj = Instantiate (InputManagerPrefab, transform, false);
		_keyboardInputManagerObj = _keyboardInputManagerGbj.GetComponent<KeyboardInputManager> ();
		_keyboardInputManagerObj.keyboardManager = this;
		// The Complete key is found under the instantiated input manager, and the other keys by
		// child path under this object's SpecialKeys.
		CompleteKeyInInput = new ComRef<key> (() => {
			return _keyboardInputManagerGbj.transform.Find ("Complete").GetComponent<key> ();
		});
		SpecialKeys = new ComRef<GameObject> (() => {
			return transform.Find ("SpecialKeys").gameObject;
		});
		CapsLockKey = new ComRef<FunctionKey> (() => {
			return transform.Find ("SpecialKeys/CapsLock").GetComponent<FunctionKey> ();
		});
		SymbolKey = new ComRef<FunctionKey> (() => {
			return transform.Find ("SpecialKeys/Symbol").GetComponent<FunctionKey> ();
		});
		CompleteKey = new ComRef<FunctionKey> (() => {
			return transform.Find ("SpecialKeys/Enter").GetComponent<FunctionKey> ();
		});
	}

	public virtual void SetCompleteBtnActive (bool tobeActive) {
		// Index 0 is used when enabled and 3 when disabled, taken from each key's textures array,
		// so both arrays need at least four entries.
		int textureIndex =  tobeActive ? 0 : 3;
		CompleteKeyInInput.Ref.raycastTarget = tobeActive;
		CompleteKeyInInput.Ref.KeyImage = CompleteKeyInInput.Ref.textures [textureIndex];
		CompleteKey.Ref.raycastTarget = tobeActive;
		CompleteKey.Ref.KeyImage = CompleteKey.Ref.textures [textureIndex];
	}

	public virtual void CapsLockOn()
	{
		SwitchKeyboard (keyboard.KeyboardType.KeyboardUpper);
	}


	public virtual void CapsLockOff()
	{
		SwitchKeyboard (keyboard.KeyboardType.KeyboardLower);
	}

	public virtual void SymbolOn()
	{
		LastKeyboard = CurrentKeyboard;
		// Caps lock stays hidden while symbols are shown, and SymbolOff shows it again.
		CapsLockKey.Ref.gameObject.SetActive (false);
		SwitchKeyboard (keyboard.KeyboardType.KeyboardSymbol);
	}

	public virtual void SymbolOff()
	{
		CapsLockKey.Ref.gameObject.SetActive (true);
		SwitchKeyboard (LastKeyboard);
	}

	public virtual void AwakeKeyboard(GameObject source){
		checkInputInit ();
		// The layout is reset before InitSpecialKeysState, which reads CurrentKeyboard to pick the
		// caps lock textures.
		SwitchKeyboard(keyboard.KeyboardType.KeyboardLower);
		InitSpecialKeysState ();
		_keyboardInputManagerGbj.SetActive (true);
		_keyboardInputManagerObj.ClearInputPanel ();
		SpecialKeys.Ref.SetActive (true);
		gamesource = source;
	}

	public virtual void TurnOffKeyboard(bool needSendDate){
		if (needSendDate) {
			returnAndOutput ();
		} else {
			justReturn ();
		}
		if (!AutoClose)
			return;
		SwitchKeyboard (keyboard.KeyboardType.AllOff);
	}

	void returnAndOutput(){
		if (OnCompleteEntry != null) {
			OnCompleteEntry (keyboardInputManager.OutputText);
		} 
		// The Text is written only when the source exists and has a Text component; otherwise the
		// output is only logged.
		if (gamesource && gamesource.GetComponent<Text> ()) {
			gamesource.GetComponent<Text> ().text = keyboardInputManager.OutputText;
		} else {
			Debug.Log ("No GameSource But Output in " + keyboardInputManager.OutputText);
		}
	}

	void justReturn(){
		if (OnRetun != null) {
			OnRetun ();
		}
	}

	void SwitchKeyboard(keyboard.KeyboardType targetkeyboard){
		Debug.Log ("Switch Keyboard " + targetkeyboard.ToString ());
		CurrentKeyboard = targetkeyboard;
		// Every layout whose name differs from the target is deactivated, so AllOff hides them all
		// unless one is named "AllOff".
		foreach (GameObject keyboard in Keyboards) {
			keyboard.SetActive( keyboard.name == targetkeyboard.ToString () ); 
		}
		// AllOff also hides the special keys and the input panel, which AwakeKeyboard turns back
		// on.
		if (targetkeyboard == keyboard.KeyboardType.AllOff) {
			SpecialKeys.Ref.SetActive (false);
			_keyboardInputManagerGbj.SetActive (false);
		}
	}

	void InitSpecialKeysState(){
		CapsLockKey.Ref.SwitchCapsLockTextures (CurrentKeyboard);
		CapsLockKey.Ref.gameObject.SetActive (true);
		// The symbol key always gets the texture for the symbol type, whatever the current layout
		// is.
		SymbolKey.Ref.SwitchSymbolKeyTexture (keyboard.KeyboardType.KeyboardSymbol);
	}

	public Texture[] GetCompleteKeyTexture(){
		return CompleteKeyInInput.Ref.textures;
	}
}
