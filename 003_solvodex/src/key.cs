/*
 * A UI slate key drawn as an icon layer plus a text layer, whose image follows pointer state from
 * the textures array: slot 0 is idle, 1 is hover and 2 is pressed. The GameObject's name, read in
 * Start, is the value passed to OnClick. Subclasses override the pointer handlers and call the
 * base versions to keep this image behaviour.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using solvodex;

public class key : SolvodexUISlate,  IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler {

    public Texture[] textures;

	string keyvalue;

	public delegate void OnClickDelegate(string value);
    public delegate void OnDownDelegate(string value);
    public delegate void OnEnterDelegate(string value);
    public delegate void OnExitDelegate(string value);
    public delegate void OnUpDelegate(string value);

    public OnClickDelegate OnClick;
    public OnEnterDelegate OnEnter;
    public OnExitDelegate OnExit;
    public OnUpDelegate OnUp;
    public OnUpDelegate OnDown;

    [SerializeField]
    SolvodexUISlate.TextureLayer _KeyIcon = new SolvodexUISlate.TextureLayer(null, new Rect(0.25f, 0.25f, 0.5f, 0.5f), Color.white);

    [SerializeField]
    SolvodexUISlate.TextLayer _KeyText = new SolvodexUISlate.TextLayer();

    protected bool IsHovering;

    public Texture KeyImage
    {
        get
        {
            return _KeyIcon.texture;
        }
        set
        {
            _KeyIcon.texture = value;
            // Each image or text change marks the slate content dirty so that it is redrawn.
            MarkContentDirty(true);
        }
    }
    public string KeyText
    {
        get
        {
            return _KeyText.Text;
        }
        set
        {
            _KeyText.Text = value;
            MarkContentDirty(true);
        }
    }
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (OnClick == null)
        {
            return;            
        }
        //'点击'要接着执行扩散环效果，所在OnClick执行前加个Pause，再置换贴图       
        StartCoroutine(PauseSec(0.2f));
        // OnClick runs at once; only the image change is timed, showing slot 2 for 0.2 real
        // seconds before slot 0 returns.
        OnClick(keyvalue);
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        // Hover changes are ignored while the key is not a raycast target.
        if (!raycastTarget)
        {
            return;
        }

        this.IsHovering = true;

        // Keys with fewer than two textures keep their image on hover.
        if (textures.Length >= 2)
        {
            KeyImage = textures[1];
        }

    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        if (!raycastTarget)
        {
            return;
        }

        this.IsHovering = false;

        if (textures.Length >= 2)
        {
            KeyImage = textures[0];
        }
            
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        // Needs at least three textures; the check against the current image avoids a redundant
        // dirty mark.
        if (textures.Length >= 3 && KeyImage != textures[2])
        {
            KeyImage = textures[2];
        }
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {

    }

    public void Compose()
    {
        // Layers are rebuilt from scratch, icon first and text second.
        RemoveAllLayers();

        this.AddLayer(_KeyIcon);
        this.AddLayer(_KeyText);

        MarkContentDirty(true);
    }

    protected override void Start()
    {
        base.Start();

        // The object's name becomes the key's value, so renaming a key object changes what it
        // sends.
        keyvalue = gameObject.transform.gameObject.name;
		
        this.Compose();
    }

    public void InitKeyImage()
    {
        KeyImage = textures[0];
    }

    IEnumerator PauseSec(float sec)
    {
        if (textures.Length >= 3)
        {
            KeyImage = textures[2];
        }
        yield return new WaitForSecondsRealtime(sec);
        KeyImage = textures[0];
    }

    //按键在敲击时，用户关闭键盘，保证下一次key的贴图是正常
    protected override void OnDisable()
    {
        base.OnDisable();
        InitKeyImage();
    }
 
}
