using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExplorePicture : MonoBehaviourSingleton<ExplorePicture>{

    public RawImage picture;
    public GameObject skybox;
    private Texture2D tex;
    private int isPanoed;

    //current picture path
    private string picturePath = string.Empty;
    //cineamaTx is used after 2D display
    public Texture cinemaTex;

    void Start()
    {    
        picture.enabled = false;
        skybox.SetActive(false);
        picturePath = PlayerPrefs.GetString("VideoFile");
        StartCoroutine(LoadTexture(picturePath));
    }

    /// <summary>
    /// 加载一个本地图片的协程, 默认2D
    /// </summary>
    /// <param name="path">图片路径</param>
    private IEnumerator LoadTexture(string path)
    {
        // A path already starting with a slash keeps it after the scheme's two, as a file URL of
        // an absolute path has it (file:///...).
        if (path[0] == '/')
        {
            path = "file://" + path;
        }
        else
        {
            path = "file://" + path;
        }
        Debug.Log(path);
        WWW www = new WWW(path);
        yield return www;

        // The texture copies the downloaded size and format, without mipmaps, before the image
        // data is loaded into it.
        tex = new Texture2D(www.texture.width, www.texture.height, www.texture.format, false);
        //将图片信息赋值给该纹理
        www.LoadImageIntoTexture(tex);

        isPanoed = PlayerPrefs.GetInt("Panoed");

        // The skybox is shown in both modes; in 2D it stays behind the flat picture.
        skybox.SetActive(true);
        if(isPanoed == 1)//全景
        {
            SetPanoed();
        }
        else //2d
        {
            Set2D();
        }

        //reset the isPanoed to 16, which is right for the database
        if(isPanoed == 1)
        {
            // Prefs store panoramic as 1, but the database and isPicturePanoed use 16, so the
            // value is converted before saving.
            isPanoed = 16;
        }

        MonoBehaviourSingleton<ReadDataBase>.Instance.setMode(picturePath, isPanoed);
    }

    /// <summary>
    /// 根据图片的宽高自动调整图片比例 ，防止背景图片与天幕间的边缘由于某些比例问题不重合
    /// 背景图过左，由于比例问题，导致背景天幕边缘是显示的问题；背景图过长话，导致背景图被放入天幕区域缩小后，周围有黑边
    /// </summary>
    private void AdjustPicToCutain(int width, int height)
    {
        //1050 and 500 is the size of window
        float widthRate = (float)width / (float)Mathf.Clamp(width, 0, 1050);
        // Only sizes beyond 1050x500 shrink: 2100x500 gives rates 2 and 1, so the scale is 0.5.
        // Smaller images keep scale 1 and are never enlarged.
        float heightRate = (float)height / (float)Mathf.Clamp(height, 0, 500);

        float maxRate = (widthRate > heightRate ? widthRate : heightRate);
        float finalRate = 1.0f / maxRate;
        // This scales the whole object, not just the picture's rect.
        this.transform.localScale = new Vector3(finalRate, finalRate, finalRate);
    }

    private void Set2D()
    {
        picture.enabled = true;
        picture.texture = tex;
        picture.GetComponent<RectTransform>().sizeDelta = new Vector2(tex.width, tex.height);//按比例适应图片的高宽
        AdjustPicToCutain(tex.width, tex.height);
    }
    private void SetPanoed()
    {
        picture.enabled = false;
        Debug.Log("setPanoed");
        skybox.GetComponent<Renderer>().material.mainTexture = tex;
    }
    /// <summary>
    /// 在观影的过程中点击了全景的响应
    /// </summary>
    public void onClickPanoed()
    {
        SetPanoed();
        picture.enabled = false;
        MonoBehaviourSingleton<PictureExpansionBar>.Instance.is2DButton.SetActive(true);
        MonoBehaviourSingleton<PictureExpansionBar>.Instance.isPanoedButton.SetActive(false);
        isPanoed = 16;
        Debug.Log("click panoed");
        //set the current mode to database
        MonoBehaviourSingleton<ReadDataBase>.Instance.setMode(picturePath, isPanoed);
    }
    /// <summary>
    /// 在观影的过程中点击了2D的响应
    /// </summary>
    public void onClick2D()
    {
        Set2D();
        // In 2D the skybox shows cinemaTex instead of the picture.
        skybox.GetComponent<Renderer>().material.mainTexture = cinemaTex;
        picture.enabled = true;
        MonoBehaviourSingleton<PictureExpansionBar>.Instance.is2DButton.SetActive(false);
        MonoBehaviourSingleton<PictureExpansionBar>.Instance.isPanoedButton.SetActive(true);
        isPanoed = 0;
        MonoBehaviourSingleton<PictureExpansionBar>.Instance.ExpansionBar.localPosition = new Vector3(0f, -145f, 145f);
        MonoBehaviourSingleton<PictureExpansionBar>.Instance.ExpansionBar.localRotation = new Quaternion(0, 0, 0, 0);
        Debug.Log("click 2d");
        //set the current mode to the database
        MonoBehaviourSingleton<ReadDataBase>.Instance.setMode(picturePath, isPanoed);
    }
    /// <summary>
    /// Only 16 counts as panoramic; any other value means 2D.
    /// </summary>
    public bool isPicturePanoed()
    {
        if(isPanoed == 16)
        {
            return true;
        }
        return false;
    }
}
