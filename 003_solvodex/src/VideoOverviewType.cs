/// <summary>
/// How the picture is laid over the view. The values of Normal, Pano, Hemi and FishEye are the
/// bands of VideoPlayMode: MediaPlayerAdapter takes the band of a mode and subtracts its value
/// to get the VideoParticularType. Plane, None and VIDEODETAIL_PREVIEW are compared with but
/// never derived from a mode.
/// </summary>
public enum VideoOverviewType
{
    Normal = 0,
    Pano = 16,
    Hemi = 32,
    FishEye = 64,
    Plane,
    None,
    VIDEODETAIL_PREVIEW
}
