/*
 * Copies the normal and hover textures for the current App language into the UI_Button on the same
 * object, then has the button refresh its image. This runs both on enable and on start.
 */
using UnityEngine;

//Load different image according to current language
public class PolarisButtonImages : MonoBehaviour
{
    public Texture2D NormalTexture_en;
    public Texture2D NormalTexture_cn;

    public Texture2D HoverTexture_en;
    public Texture2D HoverTexture_cn;

    void OnEnable()
    {

        UpdateImage();
    }
    // Use this for initialization
    void Start()
    {
        UpdateImage();
    }

    void UpdateImage()
    {
        UI_Button btn = GetComponent<UI_Button>();
        // Without a UI_Button on this object there is nothing to update.
        if (btn == null)
            return;

        switch (App._PolarisLanguage)
        {
            case App.PolarisLanguage.Chinese:
                btn.NormalTexture = NormalTexture_cn;
                btn.HoverTexture = HoverTexture_cn;
                break;
            case App.PolarisLanguage.English:
                btn.NormalTexture = NormalTexture_en;
                btn.HoverTexture = HoverTexture_en;
                break;
            // For any other language the button keeps its textures, but the button's own
            // UpdateImage still runs.
            default:
                break;
        }

        btn.UpdateImage();
    }
    // Update is called once per frame
    void Update()
    {

    }
}
