/*
 * Handles the keyboard's special keys (delete, symbol, caps lock, enter, space, return and
 * re-input) on top of the generic key behaviour. A click dispatches on KeyType to a handler that
 * calls the parent KeyboardManager or its keyboardInputManager. Delete acts on press instead: it
 * removes one character at once, then a coroutine repeats that until the pointer is released.
 * Symbol and caps lock keys also change which textures sit in slots 0 to 2, the idle, hover and
 * pressed images that the base key class shows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class FunctionKey : key, IPointerUpHandler, IPointerDownHandler {

	public keyboard.SpecialKeyType KeyType;

	Coroutine ActiveCoroutine;

    private KeyboardManager _keyboardManager;

    /// <summary>
    /// Looked up once with GetComponentInParent and then cached, so the key must sit under a
    /// KeyboardManager in the hierarchy.
    /// </summary>
    private KeyboardManager keyboardManager
    {
        get
        {
            if (this._keyboardManager == null)
            {
				this._keyboardManager = this.GetComponentInParent<KeyboardManager>();
			}            
            return this._keyboardManager;
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        this.HandleSpecialKey();
    }

	public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
		switch (this.KeyType)
		{
			case keyboard.SpecialKeyType.Delete:
				// Ends the repeating backspace started in OnPointerDown; only Delete keys start
				// one.
				StopCoroutine(ActiveCoroutine);
				break;
			default:
				break;
		}
	}

	public override void OnPointerDown (PointerEventData eventData)
	{
        base.OnPointerDown(eventData);
		switch (this.KeyType)
		{
			case keyboard.SpecialKeyType.Delete:
				keyboardManager.keyboardInputManager.BackspaceText();
				ActiveCoroutine = StartCoroutine(DeleteText());
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Removes one character every 0.2 real seconds, unaffected by Time.timeScale, and never ends
	/// on its own; holding Delete for 1 second removes 1 + 5 characters.
	/// </summary>
	IEnumerator DeleteText()
	{
		while(true)
		{
			yield return new WaitForSecondsRealtime(0.2f);
            keyboardManager.keyboardInputManager.BackspaceText();
		}
	}		

    private void HandleSpecialKey()
    {
        switch (this.KeyType)
        {
            case keyboard.SpecialKeyType.Symbol:
                this.SymbolHandler();
                break;
            case keyboard.SpecialKeyType.CapsLock:
                this.CapsLockHandler();
                break;
            case keyboard.SpecialKeyType.Delete:
                this.DeleteHandler();
                break;
            case keyboard.SpecialKeyType.Enter:
                this.EnterHandler();
                break;
            case keyboard.SpecialKeyType.ReInput:
                this.ReInputHandler();
                break;
            case keyboard.SpecialKeyType.Space:
                this.SpaceHandler();
                break;
            case keyboard.SpecialKeyType.Return:
                this.ReturnHandler();
                break;
            default:
                break;
        }

    }

    private void SymbolHandler()
    {
        // The texture switch runs after the keyboard change, so the non-symbol branch reads
        // LastKeyboard as SymbolOn has left it.
        if (keyboardManager.CurrentKeyboard == keyboard.KeyboardType.KeyboardSymbol)
        {
            keyboardManager.SymbolOff();
            SwitchSymbolKeyTexture(keyboard.KeyboardType.KeyboardSymbol);
        }
        else
        {
            keyboardManager.SymbolOn();
            SwitchSymbolKeyTexture(keyboardManager.LastKeyboard);
        }
    }

    public void SwitchSymbolKeyTexture(keyboard.KeyboardType targetKeyboard)
    {
        if (this.KeyType != keyboard.SpecialKeyType.Symbol)
        {
            return;
        }
        // Slots 3 to 8 hold an idle and a hover/pressed image for each target: for the symbol
        // target, 7 becomes idle and 8 becomes both hover and pressed; a target that matches none
        // of the three cases leaves the slots unchanged.
        if (targetKeyboard == keyboard.KeyboardType.KeyboardSymbol)
        {
            textures[0] = textures[7];
            textures[1] = textures[8];
            textures[2] = textures[8];
        }
        else if (targetKeyboard == keyboard.KeyboardType.KeyboardLower)
        {
            textures[0] = textures[5];
            textures[1] = textures[6];
            textures[2] = textures[6];
        }
        else if (targetKeyboard == keyboard.KeyboardType.KeyboardUpper)
        {
            textures[0] = textures[3];
            textures[1] = textures[4];
            textures[2] = textures[4];
        }

        // Refreshes the shown image at once, so a key under the pointer keeps its hover look.
        if (IsHovering)
        {
            KeyImage = textures[1];            
        }
        else
        {
            KeyImage = textures[0];
        }
    }

    public void SwitchCapsLockTextures(keyboard.KeyboardType currentKeyboard)
    {
        if (this.KeyType != keyboard.SpecialKeyType.CapsLock)
        {
            return;
        }
        // Only the idle slot changes here: 4 when the keyboard is upper case, 3 otherwise.
        if (currentKeyboard == keyboard.KeyboardType.KeyboardUpper)
        {
            this.textures[0] = this.textures[4];
        }
        else
        {
            this.textures[0] = this.textures[3];
        }

        if (IsHovering)
        {
            KeyImage = textures[1];
        }
        else
        {
            KeyImage = textures[0];
        }
    }

    private void CapsLockHandler()
    {
        if (keyboardManager.CurrentKeyboard == keyboard.KeyboardType.KeyboardUpper)
            keyboardManager.CapsLockOff();
        else
            keyboardManager.CapsLockOn();
        // Reads CurrentKeyboard after the toggle, so the texture reflects the new state.
        this.SwitchCapsLockTextures(keyboardManager.CurrentKeyboard);
    }

    private void DeleteHandler()
    {
        // do nothing, when click the key.
    }

    private void EnterHandler()
    {
        Debug.Log("Click Enter Key");
        keyboardManager.TurnOffKeyboard(true);

    }

    private void SpaceHandler()
    {
        keyboardManager.keyboardInputManager.InputText(" ");

    }

    private void ReturnHandler()
    {
        keyboardManager.TurnOffKeyboard(false);
    }

    private void ReInputHandler()
    {
        keyboardManager.keyboardInputManager.ClearInputPanel();
    }

}
