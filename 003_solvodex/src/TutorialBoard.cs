/*
 * A clickable slate showing a background and a foreground texture layer, both spanning the full
 * rect; assigning either texture through its property redraws the slate, and a pointer click calls
 * OnClick when a handler is set.
 */
using UnityEngine;
using solvodex;
using UnityEngine.EventSystems;

public class TutorialBoard : SolvodexUISlate
{
    public delegate void OnClickDelegate();
    public OnClickDelegate OnClick;

    [SerializeField]
    TextureLayer _foreGround = new TextureLayer(null, new Rect(0f, 0f, 1f, 1f), Color.white);

    [SerializeField]
    TextureLayer _backGround = new TextureLayer(null, new Rect(0f, 0f, 1f, 1f), Color.white);

    public Texture ForeGround
    {
        get
        {
            return _foreGround.texture;
        }
        set
        {
            _foreGround.texture = value;
            MarkContentDirty(true);
        }
    }

    public Texture BackGround
    {
        get
        {
            return _backGround.texture;
        }
        set
        {
            _backGround.texture = value;
            MarkContentDirty(true);
        }
    }
    protected override void Start()
    {
        // Clearing first leaves exactly these two layers, with the background added before the
        // foreground, whatever the layer list held before.
        RemoveAllLayers();
        AddLayer(_backGround);
        AddLayer(_foreGround);
        MarkContentDirty(true);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        if (OnClick != null)
            OnClick();
    }
}
