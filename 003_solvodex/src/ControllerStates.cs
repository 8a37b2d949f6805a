/*
 * Shows or hides a status panel and sets the texture on a RawImage inside it, choosing one of four
 * images for the requested state in the language selected by App. ShowState changes the panel's
 * visibility before checking the language. With any language other than Chinese or English it
 * returns without changing the texture. ClearStates only hides the panel.
 */
using UnityEngine;

public class ControllerStates : MonoBehaviour {
	//Sub gameobject
	public GameObject _state_pbm_ui;

	public Texture2D _en_image_default;
	public Texture2D _en_image_speed;

	public Texture2D _cn_image_default;
	public Texture2D _cn_image_speed;

	public Texture2D _en_image_require_default;
	public Texture2D _en_image_require_speed;
	
	public Texture2D _cn_image_require_default;
	public Texture2D _cn_image_require_speed;
	public enum State
	{
		state_pbm_default = 0,
		state_pbm_speed,
		state_pbm_require_default,
		state_pbm_require_speed

	}

	// Use this for initialization
	void Start () {
		
	}

	public void ShowState(State state, bool show)
	{
		// Done before the language check, so show and hide still take effect when the language
		// matches no case.
		_state_pbm_ui.SetActive(show);

		Texture2D tDefault;
		Texture2D tSpeed;

		Texture2D tRequireDefault;
		Texture2D tRequireSpeed;
		
		switch (App._PolarisLanguage)
		{
			case App.PolarisLanguage.Chinese:
				tDefault = _cn_image_default;
				tSpeed = _cn_image_speed;
				
				tRequireDefault = _cn_image_require_default;
				tRequireSpeed = _cn_image_require_speed;
				break;
			case App.PolarisLanguage.English:
				tDefault = _en_image_default;
				tSpeed = _en_image_speed;
				
				tRequireDefault = _en_image_require_default;
                tRequireSpeed = _en_image_require_speed;
				break;
			default:
				return;
		}

		switch (state)
		{
			case State.state_pbm_default:
				// Passing true also searches inactive children, so the texture is set even while
				// the panel is hidden.
				_state_pbm_ui.GetComponentInChildren<UnityEngine.UI.RawImage>(true).texture = tDefault;
				break;
			case State.state_pbm_speed:
				_state_pbm_ui.GetComponentInChildren<UnityEngine.UI.RawImage>(true).texture = tSpeed;
				break;
			case State.state_pbm_require_default:
				_state_pbm_ui.GetComponentInChildren<UnityEngine.UI.RawImage>(true).texture = tRequireDefault;
				break;
			case State.state_pbm_require_speed:
				_state_pbm_ui.GetComponentInChildren<UnityEngine.UI.RawImage>(true).texture = tRequireSpeed;
				break;
			default:
				break;
		}
	}

	public void ClearStates()
	{
		_state_pbm_ui.SetActive(false);
	}

	
	// Update is called once per frame
	void Update () {
		
	}
}
