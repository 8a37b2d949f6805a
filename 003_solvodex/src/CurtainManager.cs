/*
 * Singleton that manages the video screen, called the curtain, which is built from child roots
 * under this transform. SwitchCurtain activates the root that matches the adapter's overview and
 * particular types, hands its render objects to VideoPlayer and sets their texture scale and
 * offset. SetCurtainRatio, StretchCurtain and CurtainFillScreen then resize those objects.
 * Rotation is counted in 60° steps and undone by RecenterCurtain. SwitchCurtainSize moves the
 * whole curtain between three presets, each with a matching seascape skybox. OnEnable must run
 * before the size and position methods, because it reads the maximum size and sets the curtain
 * reference.
 */
using UnityEngine;
using solvodex;
using UnityEngine.UI;
using UnityEngine.VR;

public class CurtainManager : MonoBehaviourSingleton<CurtainManager>
{
    public enum CurtainScale
    {
        Large = 0, Medium, Small,
    }


    /// <summary>
    /// Kept across RestoreCurtain, so InitSeascapeCurtain can reapply the last preset; starts at
    /// Large.
    /// </summary>
    public CurtainManager.CurtainScale currentCurtainScale { get; private set; }

    /// <summary>
    /// curtainPosition and curtainSize are both indexed by (int)CurtainScale, so each needs one
    /// entry per enum value, in the order Large, Medium, Small.
    /// </summary>
    private readonly Vector3[] curtainPosition = {
        new Vector3(0,32f,0),
        new Vector3(4,0f,0f),
        new Vector3(1,-35f,0)
        };
    private readonly Vector3[] curtainSize = {
        new Vector3(1.0f, 1.0f, 1.0f),
        new Vector3(0.89f, 0.89f, 0.89f),
        new Vector3(0.78f, 0.78f, 0.78f)
        };

    public Cubemap[] SeaScapeSkyboxs;
    public MeshRenderer SeascapeScene;

    private Transform curtain;
    /// <summary>
    /// Defaults only; OnEnable replaces both with the size of the "2D" child.
    /// </summary>
    private float MaxWidthOfCurtain = 1016;
    private float MaxHeightOfCurtain = 572;

    private GameObject _currentActiveCurtain;

    public int RotateNums { get; private set; }
    private Vector3 defaultCurtainRotation;
    public Texture2D defaultCurtainBg;
    private bool initDone = false;

    /// <summary>
    /// The setter recenters the old curtain before replacing it, so the old default rotation goes
    /// back onto the object it came from. It then records the new curtain's starting rotation,
    /// which requires a RectTransform on that object.
    /// </summary>
    private GameObject currentActiveCurtain
    {
        get { return _currentActiveCurtain; }
        set
        {
            RecenterCurtain();
            _currentActiveCurtain = value;
            defaultCurtainRotation = _currentActiveCurtain.GetComponent<RectTransform>().localEulerAngles;
        }
    }

    protected override void InitComponents()
    {
        // The guard keeps re-enabling the object from running initialization again.
        if (initDone) return;
        base.InitComponents();

        currentCurtainScale = CurtainScale.Large;

        curtain = transform;

        initDone = true;
    }

    private void OnEnable()
    {
        // A size mismatch between the 2D rect and the two 3D eye rects is only logged; the 2D size
        // is used as the maximum either way.
        if (!GetMaxCurtainSize()) Debug.Log("CURTAIN_SIZE_INVALID");

        InitComponents();

        // Paired with the removal in OnDisable, so each enable adds exactly one subscription.
        MonoBehaviourSingleton<VideoPlayer>.Instance._OnPlayComplete += InitCurtainTexture;
    }

    private bool GetMaxCurtainSize()
    {
        RectTransform _curtain_2D = transform.Find("2D").GetComponent<RectTransform>();
        RectTransform _curtain_3D_l = transform.Find("3D/LeftEye").GetComponent<RectTransform>();
        RectTransform _curtain_3D_r = transform.Find("3D/RightEye").GetComponent<RectTransform>();
        MaxWidthOfCurtain = _curtain_2D.sizeDelta.x;
        MaxHeightOfCurtain = _curtain_2D.sizeDelta.y;

        return (_curtain_2D.sizeDelta == _curtain_3D_l.sizeDelta && _curtain_3D_l.sizeDelta == _curtain_3D_r.sizeDelta);
    }

    public void SwitchCurtain()
    {
        CurtainObj _curtainObj = new CurtainObj(MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.OverviewType, MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.ParticularType, transform);
        SwitchCurtainObj(_curtainObj.CurrentCurtainRoot);
        // RenderGameobjects must be set before the next call, which reads it.
        MonoBehaviourSingleton<VideoPlayer>.Instance.RenderGameobjects = _curtainObj.Curtains;
        setCurtainsScaleAndOffset();
    }

    private void setCurtainsScaleAndOffset()
    {
        CurtainScaleOffset _curtainScaleOffsets = new CurtainScaleOffset(MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.ParticularType);


        // Scale and offset are applied only when there are exactly two render objects; any other
        // count leaves them unchanged.
        if (MonoBehaviourSingleton<VideoPlayer>.Instance.RenderGameobjects.Length != 2)
            return;

        if (MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.OverviewType == VideoOverviewType.Plane)
        {
            // Rect(position, size) places the offset at the UV origin and uses the scale as the UV
            // size.
            MonoBehaviourSingleton<VideoPlayer>.Instance.RenderGameobjects[0].GetComponent<RawImage>().uvRect = new Rect(_curtainScaleOffsets.leftOffset, _curtainScaleOffsets.leftScale);
            MonoBehaviourSingleton<VideoPlayer>.Instance.RenderGameobjects[1].GetComponent<RawImage>().uvRect = new Rect(_curtainScaleOffsets.rightOffset, _curtainScaleOffsets.rightScale);
        }
        else
        {
            // sharedMaterial edits the material asset itself, so the change reaches every renderer
            // that uses it.
            MonoBehaviourSingleton<VideoPlayer>.Instance.RenderGameobjects[0].GetComponent<Renderer>().sharedMaterial.SetTextureScale("_MainTex", _curtainScaleOffsets.leftScale);
            MonoBehaviourSingleton<VideoPlayer>.Instance.RenderGameobjects[1].GetComponent<Renderer>().sharedMaterial.SetTextureScale("_MainTex", _curtainScaleOffsets.rightScale);
            MonoBehaviourSingleton<VideoPlayer>.Instance.RenderGameobjects[0].GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", _curtainScaleOffsets.leftOffset);
            MonoBehaviourSingleton<VideoPlayer>.Instance.RenderGameobjects[1].GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", _curtainScaleOffsets.rightOffset);
        }
    }

    private void SwitchCurtainObj(string CurtainName)
    {
        // Children with a different name are hidden. If no child matches, all are hidden and the
        // active curtain stays as it was.
        for (int i = 0; i != transform.childCount; i++)
        {
            if (transform.GetChild(i).name == CurtainName)
            {
                currentActiveCurtain = transform.Find(CurtainName).gameObject;
                currentActiveCurtain.SetActive(true);
            }
            else
                transform.GetChild(i).gameObject.SetActive(false);
        }

    }

    public void SetCurtainRatio(VideoRatioType _ratio)
    {
        // ratio is height over width. Example with a 1016×572 maximum: 16:9 gives 0.5625 and a
        // width of 572 / 0.5625 ≈ 1016.9, which exceeds 1016, so width becomes 1016 and height
        // 571.5. 4:3 gives 0.75, a width of about 762.7 and a height of 572.
        float ratio = 0f;
        if (_ratio == VideoRatioType._16T9)
        {
            ratio = 1f / (16 / 9f);
        }
        else if (_ratio == VideoRatioType._4T3)
        {
            ratio = 3 / 4f;
        }
        else
        {
            float currentRenderVideoSourceRatio = MonoBehaviourSingleton<VideoPlayer>.Instance.SourceVideoRatio;

            // For any type other than _2D, the source ratio is doubled before use.
            if (MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.ParticularType != VideoParticularType._2D)
                currentRenderVideoSourceRatio = currentRenderVideoSourceRatio * 2;

            ratio = currentRenderVideoSourceRatio;
        }


        GameObject[] currentRenderGameobjects = MonoBehaviourSingleton<VideoPlayer>.Instance.RenderGameobjects;
        foreach (GameObject curtainObj in currentRenderGameobjects)
        {
            RectTransform t = curtainObj.GetComponent<RectTransform>();

            float height = MaxHeightOfCurtain;
            // Height is fitted first, with the width limit as a fallback. A ratio of 0 gives an
            // infinite width, which is clamped to the maximum with a height of 0.
            float width = MaxHeightOfCurtain / ratio;

            if (width > MaxWidthOfCurtain)
            {
                width = MaxWidthOfCurtain;
                height = width * ratio;
            }

            t.sizeDelta = new Vector2(width, height);
        }
    }

    /// <summary>
    /// stretch the curtain by the giving factor
    /// </summary>
    public void StretchCurtain(float widthFactor, float heightFactor)
    {
        // Only active RawImages are found. The factors multiply the current size, so repeated
        // calls compound.
        RawImage[] rCurtains = transform.GetComponentsInChildren<RawImage>();

        foreach (RawImage rImg in rCurtains)
        {
            var rTran = rImg.GetComponent<RectTransform>();

            var w = rTran.sizeDelta.x;
            var h = rTran.sizeDelta.y;

            rTran.sizeDelta = new Vector2(w * widthFactor, h * heightFactor);
        }
    }

    /// <summary>
    /// fill the screen with curtain. if the fillfactor is higher than 1.0, will crop the video. if the factor is less than 0.0 , does nothing
    /// </summary>
    public void CurtainFillScreen(float fillratio)
    {
        if (fillratio <= 0.0f) return;

        Camera viewCamera = Camera.main;

        // The curtain's distance from the main camera is used as the viewport depth, so the three
        // corners lie in a plane at that distance.
        float curtainDistanceWithCamera = Vector3.Distance(this.transform.position, viewCamera.transform.position);

        Matrix4x4 from_W2L = this.transform.worldToLocalMatrix; // world space to current curtain local space

        // Matrix4x4 times Vector3 converts the point to a Vector4 with w = 0, which drops
        // translation. Only corner differences are used below, so the measured width and height
        // reflect only the transform's scale.
        Vector3 cornerTR = from_W2L * viewCamera.ViewportToWorldPoint(new Vector3(1, 1, curtainDistanceWithCamera)); // viewport top right to curtain local space
        Vector3 cornerTL = from_W2L * viewCamera.ViewportToWorldPoint(new Vector3(0, 1, curtainDistanceWithCamera)); // viewport top left to curtain local space
        Vector3 cornerBL = from_W2L * viewCamera.ViewportToWorldPoint(new Vector3(0, 0, curtainDistanceWithCamera)); // viewport bottom left to curtain local space

        float width = (cornerTR - cornerTL).magnitude;
        float height = (cornerTL - cornerBL).magnitude;

        RawImage[] rCurtains = transform.GetComponentsInChildren<RawImage>();

        foreach (RawImage rImg in rCurtains)
        {
            var rTran = rImg.GetComponent<RectTransform>();

            rTran.sizeDelta = new Vector2(width, height);
        }

        // Fill values above 1 are clamped to 1. Example: 0.5 keeps the full screen width and
        // halves the height.
        fillratio = Mathf.Clamp01(fillratio);
        StretchCurtain(1.0f, fillratio);

    }

    public void RotateCurtain(int flag)
    {
        // Plane curtains never rotate. The axis is up for any non-_2D type, -forward for a 2D
        // Pano, and -up for any other 2D curtain.
        if (MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.OverviewType == VideoOverviewType.Plane) return;

        Vector3 rotateDir = new Vector3();
        if (MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.ParticularType != VideoParticularType._2D)
        {
            rotateDir = Vector3.up;
        }
        else if (MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.OverviewType == VideoOverviewType.Pano)
        {
            rotateDir = -Vector3.forward;
        }
        else
        {
            rotateDir = -Vector3.up;
        }


        RotateNums += flag;
        // Outside Pano the count may only reach ±1, which allows at most one 60° step each way.
        // Example: flag 1 twice gives 1, then 2; the second step is undone and that call does
        // nothing. Pano has no limit.
        if (MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.OverviewType != VideoOverviewType.Pano && Mathf.Abs(RotateNums) > 1)
        {
            RotateNums -= flag;
            return;
        }

        currentActiveCurtain.transform.Rotate(rotateDir, flag * 60);
    }

    /// <summary>
    /// Make the Curtain in the default rotation
    /// </summary>
    public void RecenterCurtain()
    {
        if (currentActiveCurtain == null) return;

        // Resets the manager's own rotation, the active curtain's rotation and the step count used
        // by RotateCurtain.
        transform.localEulerAngles = new Vector3();
        currentActiveCurtain.GetComponent<RectTransform>().localEulerAngles = defaultCurtainRotation;
        RotateNums = 0;
    }

    public void SwitchCurtainSize(CurtainScale scale)
    {
        currentCurtainScale = scale;

        // The scale is used as an index (Large 0, Medium 1, Small 2), so SeaScapeSkyboxs needs at
        // least three entries.
        curtain.localPosition = curtainPosition[(int)scale];
        curtain.localScale = curtainSize[(int)scale];
        // .material gives this renderer its own material instance, so only the seascape scene
        // changes.
        SeascapeScene.material.SetTexture("_Tex", SeaScapeSkyboxs[(int)scale]);
    }

    public void InitSeascapeCurtain()
    {
        SwitchCurtainSize(currentCurtainScale);
    }

    public void RestoreCurtain()
    {
        curtain.localPosition = Vector3.zero;
        // Leaves currentCurtainScale unchanged, so a later InitSeascapeCurtain returns to the
        // preset that was set before.
        curtain.localScale = new Vector3(1.45f, 1.45f, 1.45f);
    }

    private void OnDisable()
    {
        MonoBehaviourSingleton<VideoPlayer>.Instance._OnPlayComplete -= InitCurtainTexture;
    }

    public void InitCurtainTexture()
    {
        // Runs when playback completes and puts the default background texture back on the screen.
        MonoBehaviourSingleton<VideoPlayer>.Instance.SetTexture(defaultCurtainBg);
    }
}
