/*
 * Chooses this object's RawImage texture from the app language, once at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class PolarisImage : MonoBehaviour
{
    public Texture2D image_en;
    public Texture2D image_cn;

	// Use this for initialization
	void Start ()
    {
        UpdateImage();
	}

    /// <summary>
    /// A language change after Start is not applied. A language with no case leaves the current
    /// texture as it is.
    /// </summary>
    private void UpdateImage()
    {
        switch (App._PolarisLanguage)
        {
            case App.PolarisLanguage.Chinese:
                transform.GetComponent<RawImage>().texture = image_cn;
                break;
            case App.PolarisLanguage.English:
                transform.GetComponent<RawImage>().texture = image_en;
                break;
            default:
                break;
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
