/*
 * A popup for entering a password. Tapping the input panel opens the on-screen keyboard, whose
 * finished text becomes the panel's label. OK passes that label to the GetWifiPSW subscribers, or
 * shows the error text when nothing was entered. Child lookups are lazy, cached properties, so
 * ShowErrText works whether or not Start has run.
 */
using solvodex;
using UnityEngine.UI;

public class InputPSWWindow : PosterWindow {
    private Text _textErr;
    private SolvodexUISimpleButton _inputPanel;
    private KeyboardManager _keyboard;
    /// <summary>
    /// Gets the entered text exactly as typed, spaces included.
    /// </summary>
    public event GetWifiPSWCallback GetWifiPSW;

    public void ShowErrText(string errorMessage) {
        this.textErr.gameObject.SetActive(true);
        this.textErr.text = errorMessage;
    }

    protected override void Start() {
        Text component = base.transform.Find("BG/TextLabel").GetComponent<Text>();
        component.text = LocalStrings.Instance().Get(0x4eaf);
        this.inputPanel.LabelText = LocalStrings.Instance().Get(0xc8e3);
        this.inputPanel.OnClick = new SolvodexUISimpleButton.OnClickDelegate(this.OpenInputKeyboard);
        SolvodexUISimpleButton button2 = base.transform.Find("BG/ButtonOK").GetComponent<SolvodexUISimpleButton>();
        button2.LabelText = LocalStrings.Instance().Get(0x3021);
        button2.OnClick = new SolvodexUISimpleButton.OnClickDelegate(this.OnClickOK);
    }

    private void OnClickOK() {
        string labelText = this.inputPanel.LabelText;
        // Spaces are ignored only for the emptiness check; the text is sent as entered. An empty
        // result, or the untouched placeholder label, counts as no input and shows the error text
        // instead.
        string stripped = labelText.Replace(" ", string.Empty);
        if (string.IsNullOrEmpty(stripped) || (labelText == LocalStrings.Instance().Get(0xc8e3))) {
            this.ShowErrText(LocalStrings.Instance().Get(0xc8e2));
        } else if (this.GetWifiPSW != null) {
            // With no subscriber, a valid entry is simply dropped.
            this.GetWifiPSW(labelText);
        }
    }

    private void OpenInputKeyboard() {
        this.keyboard.AwakeKeyboard(base.gameObject);
        // The keyboard's completed text replaces the panel label, which OnClickOK later reads as
        // the password.
        this.keyboard.OnCompleteEntry += delegate (string output) {
            this.inputPanel.LabelText = output;
        };
        // Set after AwakeKeyboard, on the keyboard's input manager.
        this.keyboard.keyboardInputManager.DefaultText = LocalStrings.Instance().Get(0xc902);
    }

    private Text textErr {
        get {
            if (this._textErr == null) {
                this._textErr = base.transform.Find("BG/TextErr").GetComponent<Text>();
            }
            return this._textErr;
        }
    }

    private SolvodexUISimpleButton inputPanel {
        get {
            if (this._inputPanel == null) {
                this._inputPanel = base.transform.Find("BG/InputPanel").GetComponent<SolvodexUISimpleButton>();
            }
            return this._inputPanel;
        }
    }

    private KeyboardManager keyboard {
        get {
            if (this._keyboard == null) {
                this._keyboard = base.GetComponentInChildren<KeyboardManager>(true);
            }
            return this._keyboard;
        }
    }

    /// <summary>
    /// Receives the unmodified label text from OnClickOK.
    /// </summary>
    public delegate void GetWifiPSWCallback(string str);
}
