/*
 * Holds three independent pieces for stereo and projection modes. CurtainScaleOffset gives each
 * eye a texture scale and offset for a VideoParticularType. CurtainObj finds the curtain objects
 * under a root by overview type and by 2D versus 3D. VideoCurtainModeSet turns buttons into
 * play-mode changes. Buttons are matched to a VideoPlayMode by GameObject name, and each click
 * goes through TypeController.SetMovieMode, which updates the adapter, scene, seats, setting bar
 * and UI position.
 */
using UnityEngine;
using System.Collections.Generic;
using solvodex;

/// <summary>
/// Scale halves the axis along which a 3D frame is split, and the offsets choose which half each
/// eye samples. For _3D_LR the scale is (0.5, 1), with the left eye at offset (0, 0) sampling u 0
/// to 0.5 and the right eye at (0.5, 0) sampling u 0.5 to 1.
/// </summary>
public class CurtainScaleOffset
{
    public CurtainScaleOffset(VideoParticularType _particularType)
    {
        Vector2 info;
        // A type not listed in a switch leaves the matching properties at their default (0, 0).
        switch (_particularType)
        {
            case VideoParticularType._2D:
                info = new Vector2(1f,1f);
                leftScale = info;
                rightScale = info;
                break;
            case VideoParticularType._3D_TB:
            case VideoParticularType._3D_BT:
                info = new Vector2(1f,0.5f);
                leftScale = info;
                rightScale = info;
                break;
            case VideoParticularType._3D_LR:
            case VideoParticularType._3D_RL:
                info = new Vector2(0.5f, 1f);
                leftScale = info;
                rightScale = info;
                break;
        }
        // Offsets are chosen separately because the TB and BT pairs share a scale but mirror their
        // offsets. _3D_TB gives the left eye v 0.5 to 1, and _3D_BT gives it v 0 to 0.5.
        switch (_particularType)
        {
            case VideoParticularType._2D:
                info = new Vector2(0, 0);
                leftOffset = info;
                rightOffset = info;
                break;
            case VideoParticularType._3D_LR:
                leftOffset = new Vector2(0, 0);
                rightOffset = new Vector2(0.5f, 0);
                break;
            case VideoParticularType._3D_RL:
                leftOffset = new Vector2(0.5f,0);
                rightOffset = new Vector2(0,0);
                break;
            case VideoParticularType._3D_BT:
                leftOffset = new Vector2(0, 0);
                rightOffset = new Vector2(0, 0.5f);
                break;
            case VideoParticularType._3D_TB:
                leftOffset = new Vector2(0, 0.5f);
                rightOffset = new Vector2(0, 0);
                break;
        }
    }

    public Vector2 leftScale { get; private set; }
    public Vector2 rightScale { get; private set; }

    public Vector2 leftOffset { get; private set; }
    public Vector2 rightOffset { get; private set; }
    

}


public class CurtainObj
{
    public CurtainObj(VideoOverviewType _overViewType,VideoParticularType _particularType,Transform curtainRoot)
    {
        // Only _2D gets one curtain. Every other particular type gets two, with index 0 for the
        // left eye and 1 for the right.
        if (_particularType == VideoParticularType._2D)
        {
          Curtains = new GameObject[1];
        }
        else
        {
          Curtains = new GameObject[2];
        }
        // Normal 3D uses children named LeftEye and RightEye, while Hemi, Pano and FishEye use
        // Left and Right. Any other overview type leaves Curtains entries and CurrentCurtainRoot
        // null.
        switch (_overViewType)
        {
            case VideoOverviewType.Normal:
                if(Curtains.Length == 1)
                {
                    CurrentCurtainRoot = "2D";
                    // Each path must exist under curtainRoot, because the found Transform is
                    // dereferenced at once.
                    Curtains[0] = curtainRoot.Find("2D").gameObject;
                }
                else
                {
                    CurrentCurtainRoot = "3D";
                    Curtains[0] = curtainRoot.Find("3D/LeftEye").gameObject;
                    Curtains[1] = curtainRoot.Find("3D/RightEye").gameObject;
                }
                break;
            case VideoOverviewType.Hemi:
                if (Curtains.Length == 1)
                {
                    CurrentCurtainRoot = "1802D";
                    Curtains[0] = curtainRoot.Find("1802D").gameObject;
                }
                else
                {
                    CurrentCurtainRoot = "1803D";
                    Curtains[0] = curtainRoot.Find("1803D/Left").gameObject;
                    Curtains[1] = curtainRoot.Find("1803D/Right").gameObject;
                }
                break;
            case VideoOverviewType.Pano:
                if (Curtains.Length == 1)
                {
                    CurrentCurtainRoot = "Pano2D";
                    Curtains[0] = curtainRoot.Find("Pano2D").gameObject;
                }
                else
                {
                    CurrentCurtainRoot = "Pano3D";
                    Curtains[0] = curtainRoot.Find("Pano3D/Left").gameObject;
                    Curtains[1] = curtainRoot.Find("Pano3D/Right").gameObject;
                }
                break;
            case VideoOverviewType.FishEye:
                if (Curtains.Length == 1)
                {
                    CurrentCurtainRoot = "FishEye2D";
                    Curtains[0] = curtainRoot.Find("FishEye2D").gameObject;
                }
                else
                {
                    CurrentCurtainRoot = "FishEye3D";
                    Curtains[0] = curtainRoot.Find("FishEye3D/Left").gameObject;
                    Curtains[1] = curtainRoot.Find("FishEye3D/Right").gameObject;
                }
                break;
        }
    }

    public GameObject[] Curtains { get; private set; }
    public string CurrentCurtainRoot { get; private set; }
}

public class VideoCurtainModeSet : VideoSetBtns
{
    private static Dictionary<string, int> sn;

	protected override void InitBtnClickHandler(SolvodexUISimpleButton btn)
	{
		// Pano maps to the 360 modes and Hemi to the 180 modes. A button whose name is not listed
		// gets no handler.
		switch (btn.name)
		{
            case "Normal_2D":
                btn.OnClick += OnClick2D;
                break;
            case "Normal_3D_LR":
                btn.OnClick += OnClick3DLR;
                break;
            case "Normal_3D_TB":
                btn.OnClick += OnClick3DTB;
                break;
            case "Pano_2D":
                btn.OnClick += OnClick360;
                break;
            case "Pano_3D_TB":
                btn.OnClick += OnClick360TB;
                break;
            case "Pano_3D_LR":
                btn.OnClick += OnClick360LR;
                break;
            case "Hemi_2D":
                btn.OnClick += OnClick180;
                break;
            case "Hemi_3D_TB":
                btn.OnClick += OnClick180TB;
                break;
            case "Hemi_3D_LR":
                btn.OnClick += OnClick180LR;
                break;
            case "FishEye_2D":
                btn.OnClick += OnClickFishEye;
                break;
            case "FishEye_3D_TB":
                btn.OnClick += OnClickFishEyeTB;
                break;
            case "FishEye_3D_LR":
                btn.OnClick += OnClickFishEyeLR;
                break;
        }
	}

    /// <summary>
    /// There is no check against the current mode, so clicking the active mode runs the whole
    /// SetMovieMode sequence again.
    /// </summary>
    private void OnClick2D()
    {
        MonoBehaviourSingleton<TypeController>.Instance.SetMovieMode(VideoPlayMode.VIDEO_PLAY_MODE_2D);
    }

    private void OnClick3DLR()
    {
        MonoBehaviourSingleton<TypeController>.Instance.SetMovieMode(VideoPlayMode.VIDEO_PLAY_MODE_3D_LR);
    }

    private void OnClick3DTB()
    {
        MonoBehaviourSingleton<TypeController>.Instance.SetMovieMode(VideoPlayMode.VIDEO_PLAY_MODE_3D_TB);
    }

    private void OnClick360()
    {
        MonoBehaviourSingleton<TypeController>.Instance.SetMovieMode(VideoPlayMode.VIDEO_PLAY_MODE_360);
    }

    private void OnClick360LR()
    {
        MonoBehaviourSingleton<TypeController>.Instance.SetMovieMode(VideoPlayMode.VIDEO_PLAY_MODE_360_LR);
    }

    private void OnClick360TB()
    {
        MonoBehaviourSingleton<TypeController>.Instance.SetMovieMode(VideoPlayMode.VIDEO_PLAY_MODE_360_TB);
    }

    private void OnClick180()
    {
        MonoBehaviourSingleton<TypeController>.Instance.SetMovieMode(VideoPlayMode.VIDEO_PLAY_MODE_180);
    }

    private void OnClick180TB()
    {
        MonoBehaviourSingleton<TypeController>.Instance.SetMovieMode(VideoPlayMode.VIDEO_PLAY_MODE_180_TB);
    }

    private void OnClick180LR()
    {
        MonoBehaviourSingleton<TypeController>.Instance.SetMovieMode(VideoPlayMode.VIDEO_PLAY_MODE_180_LR);
    }
    
    /// <summary>
    /// The FishEye handlers also log the click before applying the mode.
    /// </summary>
    private void OnClickFishEye()
    {
        Debug.Log("Click the FishEye");
        MonoBehaviourSingleton<TypeController>.Instance.SetMovieMode(VideoPlayMode.VIDEO_PLAY_MODE_FISHEYE);
    }

    private void OnClickFishEyeTB()
    {
        Debug.Log("Click the FishEyeTB");
        MonoBehaviourSingleton<TypeController>.Instance.SetMovieMode(VideoPlayMode.VIDEO_PLAY_MODE_FISHEYE_TB);
    }

    private void OnClickFishEyeLR()
    {
        Debug.Log("Click the FishEyeLR");
        MonoBehaviourSingleton<TypeController>.Instance.SetMovieMode(VideoPlayMode.VIDEO_PLAY_MODE_FISHEYE_LR);
    }
}
