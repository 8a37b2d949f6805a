/*
 * Maintains the keyboard's single-line input panel. A placeholder is shown in DefaultTextColor
 * until the first character, typed text appears in InputTextColor, and a width budget lets the
 * text rect grow leftwards once the text is wider than the visible area. Assigning keyboardManager
 * runs InitComponent, which writes the placeholder, measures the visible width and records the
 * rect's starting position and size; this must happen before typing or clearing, since those calls
 * use keyboardManager and restore the recorded values. ClearInputPanel resets all the width and
 * overlap state together.
 */
using UnityEngine;
using solvodex;

public class KeyboardInputManager : MonoBehaviour
{

    public Color DefaultTextColor = new Color(0, 0, 0);

    string _defaultText = "请输入";

    public Color InputTextColor = new Color(0, 0, 0);

    KeyboardManager _keyboardManager;


    SolvodexUIText _inputPanelText;
    RectTransform _inputPanelTextRectTransform;
    GameObject _overlapTips;

    
    // physical text.
    bool IsTextOverlap = false;
    /// <summary>
    /// Width of the last character typed or deleted, reused by adjustTextPanelSize and
    /// withdrawLastInput to apply or undo exactly that step.
    /// </summary>
    float LastCharacterWidth = 0; // physical
    float MaxTextWidth = 0; // physical
    float CurrentTextWidth = 0;  // physical 

    /// <summary>
    /// True while the placeholder is shown; OutputText then returns an empty string.
    /// </summary>
    bool hasNeverInputed = true;

    Vector3 originTextLocalPosition;
    Vector2 originTextLocalSize;


    public string DefaultText
    {
        private get { return _defaultText; }
        // Writes to the panel at once, replacing any typed text, without touching hasNeverInputed
        // or the width state.
        set
        {
            _defaultText = value;
            InputPanelText.TextString = DefaultText;
        }
    }

    public KeyboardManager keyboardManager
    {
        get
        {
            return _keyboardManager;
        }
        set
        {
            _keyboardManager = value;
			InitComponent();
        }
    }

    public SolvodexUIText InputPanelText
    {
        get
        {
            if (null == _inputPanelText)
            {
                _inputPanelText = transform.Find("TextPanel/Text").GetComponent<SolvodexUIText>();
            }
            return _inputPanelText;
        }
    }

    public RectTransform InputPanelTextRectTransform
    {
        get
        {
            if (null == _inputPanelTextRectTransform)
            {
                _inputPanelTextRectTransform = InputPanelText.GetComponent<RectTransform>();
            }
            return _inputPanelTextRectTransform;
        }
    }

    public GameObject OverlapTips
    {
        get
        {
            if (null == _overlapTips)
            {
                _overlapTips = transform.Find("OverlapTips").gameObject;
            }
            return _overlapTips;
        }
    }

    public string OutputText
    {
        get
        {
            if (hasNeverInputed)
            {
                return string.Empty;
            }
            else
            {
                return InputPanelText.TextString;
            }
        }
        set
        {
            InputPanelText.TextString = value;
        }
    }

    private void InitComponent()
    {
        InputPanelText.TextColor = DefaultTextColor;
        InputPanelText.TextString = DefaultText;

        // The visible width is the text layer's UV width times the rect width, e.g. 0.9 × 400 =
        // 360.
        MaxTextWidth = InputPanelText.GetTextLayer.UVRect.width * InputPanelTextRectTransform.sizeDelta.x;

        originTextLocalPosition = InputPanelTextRectTransform.localPosition;
        originTextLocalSize = InputPanelTextRectTransform.sizeDelta;
    }

    public void InputText(string value)
    {
        // The first input clears the placeholder, switches the colour and enables the complete
        // button; later inputs only append.
        if (hasNeverInputed)
        {
            InputPanelText.TextString = string.Empty;
            InputPanelText.TextColor = InputTextColor;
            keyboardManager.SetCompleteBtnActive(true);
            hasNeverInputed = false;
        }
        
        InputPanelText.TextString += value;

        // Only value[0] is measured, so the width state gains one character's width per call.
        UpdateTextPanel_Input(value[0]);
    }

    void UpdateTextPanel_Input(char inputCharacter)
    {
        LastCharacterWidth = StringFormat.GetCharacterWidth(InputPanelText.GetTextLayer, inputCharacter);

        CurrentTextWidth += LastCharacterWidth;

        // Hard limit: reaching the atlas width or going over 40 characters shows a localized tip
        // and removes the character just added, so a 41st character leaves 40.
        if (CurrentTextWidth >= MonoBehaviourSingleton<SolvodexUISlateBatch>.Instance.MaxAtlasWidth || InputPanelText.TextString.Length > 40)
        {
            showTipsAccordingToInput(LocalStrings.Instance().Get(51436));
            withdrawLastInput();
            return;
        }

        if (!IsTextOverlap && CurrentTextWidth > MaxTextWidth)
        {
            IsTextOverlap = true;
        }

        // The character that first crosses MaxTextWidth is already applied here, and so is each
        // character after it.
        if (IsTextOverlap)
        {
            adjustTextPanelSize(true);
        }
    }

	public void BackspaceText()
    {
        // The placeholder is never shortened; once the text becomes empty, the panel falls back to
        // the placeholder through ClearInputPanel.
        if (!string.IsNullOrEmpty(InputPanelText.TextString) && InputPanelText.TextString != DefaultText)
        {
            LastCharacterWidth = StringFormat.GetCharacterWidth(InputPanelText.GetTextLayer, InputPanelText.TextString[InputPanelText.TextString.Length - 1]);
            InputPanelText.TextString = InputPanelText.TextString.Substring(0, InputPanelText.TextString.Length - 1);
            UpdateTextPanel_BackSpace();                                  
        }
        if (string.IsNullOrEmpty(InputPanelText.TextString))
            ClearInputPanel();
    }

    #region Delegate Method

    public void ClearInputPanel()
    {
        hasNeverInputed = true;
        InputPanelText.TextColor = DefaultTextColor;
        InputPanelText.TextString = DefaultText;
        InputPanelTextRectTransform.localPosition = originTextLocalPosition;
        InputPanelTextRectTransform.sizeDelta = originTextLocalSize;
        CurrentTextWidth = 0;
        IsTextOverlap = false;
        keyboardManager.SetCompleteBtnActive(false);
    }

    #endregion

    void UpdateTextPanel_BackSpace()
    {
        // Width is measured again from the whole text rather than by subtracting the removed
        // character's width.
        CurrentTextWidth = StringFormat.GetTextLength(InputPanelText.GetTextLayer);

        if (IsTextOverlap)
        {
            adjustTextPanelSize(false);

            // Once shifting right brings the text back to x ≥ 0, it is pinned at (0,0,0) and no
            // more shrinking is applied.
            if (InputPanelTextRectTransform.localPosition.x >= 0)
            {
                InputPanelTextRectTransform.localPosition = new Vector3();
                IsTextOverlap = false;
            }
        }
    }

    void adjustTextPanelSize(bool input)
    {
        int k = input ? 1 : -1;
        Vector2 orignSizeDelta = InputPanelTextRectTransform.sizeDelta;
        Vector3 orignTextPosition = InputPanelTextRectTransform.localPosition;
        // Width grows by w and x moves left by w/2, so with a centred pivot the right edge stays
        // fixed: width 360→370 with x 0→-5 keeps the right edge at 180. Deleting uses k = -1 and
        // reverses this.
        InputPanelTextRectTransform.sizeDelta = new Vector2(orignSizeDelta.x + k * LastCharacterWidth, orignSizeDelta.y);
        InputPanelTextRectTransform.localPosition = new Vector3(orignTextPosition.x - k * LastCharacterWidth / 2, orignTextPosition.y, orignTextPosition.z);
    }

    public void showTipsAccordingToInput(string tips)
    {
        PopupTips _popTips = OverlapTips.GetComponent<PopupTips>();
        OverlapTips.SetActive(true);
        TipsData data = new TipsData();
        // The tip stays for showtime 1000, and when it disappears the popup's FadeCallback runs.
        data.showtime = 1000;
        data._OnTipsDisappear = () =>
        {
            _popTips.FadeCallback();
        };
        data.title = tips;
        _popTips.bgTransparency = 1;
        _popTips.titileTransparency = 1;
        _popTips.SetItemData(data,false);
    }
 
    void withdrawLastInput()
    {
        // Undoes the last append, using the width stored by UpdateTextPanel_Input.
        CurrentTextWidth -= LastCharacterWidth;
        string currentText = InputPanelText.TextString;
        InputPanelText.TextString = currentText.Substring(0, currentText.Length - 1);
    }
    void InitInputPanelOrNot(string currentInputText)
    {
        // Performs the same reset as ClearInputPanel, but only when the given text is null or
        // empty.
        bool canDelete = string.IsNullOrEmpty(currentInputText);

        if (canDelete)
        {
			hasNeverInputed = true;
            InputPanelText.TextColor = DefaultTextColor;
            InputPanelText.TextString = DefaultText;
            InputPanelTextRectTransform.localPosition = originTextLocalPosition;
            InputPanelTextRectTransform.sizeDelta = originTextLocalSize;
            CurrentTextWidth = 0;
            IsTextOverlap = false;
            keyboardManager.SetCompleteBtnActive(false);
        }
    }
}
