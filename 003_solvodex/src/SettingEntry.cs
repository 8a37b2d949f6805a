/*
 * Shows a settings button as an icon with a caption; textures[0] is the normal look and
 * textures[1] the highlighted one. Start uses the GameObject's name as the value passed to
 * OnClick. Hovering shows the caption and highlights the icon. Leaving hides the caption and
 * removes the highlight, unless this entry matches the popup open in SettingsList._popupWindow.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using solvodex;

public class SettingEntry : SolvodexUISlate, IPointerClickHandler,  IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField]
	private SolvodexUISlate.TextureLayer	_SettingIcon = new SolvodexUISlate.TextureLayer(null, new Rect(0, 0, 1, 1), Color.white);
	
	[SerializeField]
	private SolvodexUISlate.TextLayer _IconText = new SolvodexUISlate.TextLayer();

	public Texture[] textures;
	private string	settingValue;

	public UnityEngine.Texture SettingImage{
		set { _SettingIcon.texture = value; MarkContentDirty(true);}
		get{ return _SettingIcon.texture;}
		}

	public string IconText
	{
		set{_IconText.Text = value; MarkContentDirty(true);}
		get{return _IconText.Text;}
	}

	public void Compose()
	{
		RemoveAllLayers();
		AddLayer(_SettingIcon);
		AddLayer (_IconText);
		
		MarkContentDirty(true);
	}

	
	public delegate void OnClickDelegate(string value);
	public delegate void OnEnterDelefate ();
	public delegate void OnExitDelegate ();
	
	public OnClickDelegate OnClick;
	public OnEnterDelefate OnEnter;
	public OnExitDelegate OnExit;
	
	public void OnPointerClick(PointerEventData eventData)
	{
		if (OnClick == null)
		{
			return;
		}
		
		OnClick(settingValue);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (OnEnter != null)
		{
			OnEnter();
		}

		_IconText.Enabled =  true;
		UpdateTexture (settingValue, true);
	}
	
	public void OnPointerExit(PointerEventData eventData)
	{
		if (OnExit != null)
		{
			OnExit();
		}

		_IconText.Enabled = false;
		DisHighlightBtn(settingValue);
	}

	public void DisHighlightBtn(string EntryName)
	{
		// Turns the popup's name into an entry name: the text before "Window" plus "Entry", so
		// "AudioWindow" becomes "AudioEntry". The name must contain "Window", or IndexOf returns
		// -1 and Substring throws.
		string popWindowName = string.Empty;
		string str = "FavoriteHistoryEntry";
		GameObject  popObject = SettingsList._popupWindow;
		if (popObject != null)
		{
			//gameObject.name[0 .. index-1] + entry
			popWindowName =  popObject.name.Substring(0, popObject.name.IndexOf("Window")) + "Entry";
		}
		
		// The shared favorite and history popup is mapped to "FavoriteEntry" or "HistoryEntry"
		// according to its scroll control's window type.
		if(str ==  popWindowName){
			FHScrollControl scrolcontrol = popObject.GetComponentInChildren<FHScrollControl>(true);
			if(scrolcontrol.FHWindowType == FHScrollControl.EN_FHWindowType.EN_FAVORITE){
				popWindowName = "FavoriteEntry";
			}
			else{
				popWindowName = "HistoryEntry";
			}
		}
		// The entry whose popup is open stays highlighted.
		if(popWindowName != EntryName){
			UpdateTexture(EntryName, false);
		}
	}
	
	protected override void Start()
	{
		base.Start();
		settingValue =  this.gameObject.name;

		// textures must hold at least two entries, because UpdateTexture reads index 1.
		if(textures.Length != 0)
		{
			SettingImage = textures[0];
		}

		Compose();
		MarkContentDirty(true);
	}


	public void UpdateTexture(string value,bool focus = true)
	{
		// Only focus decides which texture is shown.
		if(focus){
			SettingImage = textures[1];		
		}
		else{
			SettingImage = textures[0];			
		}
		
		MarkContentDirty(true);
	}

	protected override void OnDisable()
	{
		base.OnDisable ();
		// Disabling resets the normal texture and hides the caption.
		UpdateTexture(settingValue, false);

		_IconText.Enabled = false;

	}
}
