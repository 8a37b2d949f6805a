using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A textured button of the tutorial's UI, aimed at with a controller's laser pointer: it shows its hover texture while
/// a pointer is on it, and a trigger click on it calls onClicked.
/// </summary>
public class UI_Button : MonoBehaviour
{
    public delegate void OnClickedDelegate();

    public OnClickedDelegate onClicked;

    private Texture2D _normalTexture;
    private Texture2D _hoverTexture;
    private bool _hovering;

    public Texture2D NormalTexture
    {
        set
        {
            _normalTexture = value;
        }
    }

    public Texture2D HoverTexture
    {
        set
        {
            _hoverTexture = value;
        }
    }

    public void UpdateImage()
    {
        GetComponent<RawImage>().texture = _hovering ? _hoverTexture : _normalTexture;
    }

    void OnPointerIn(PointerEventArgs e)
    {
        _hovering = true;
        UpdateImage();
    }

    void OnPointerOut(PointerEventArgs e)
    {
        _hovering = false;
        UpdateImage();
    }

    void OnTriggerClicked(ClickedEventArgs e)
    {
        if (onClicked != null)
        {
            onClicked();
        }
    }
}
