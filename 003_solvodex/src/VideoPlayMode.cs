/// <summary>
/// Play mode as stored in the "PlayMode" preference, the play record and the video database:
/// the VideoOverviewType band (0, 16, 32, 64) plus the VideoParticularType.
/// </summary>
public enum VideoPlayMode
{
    VIDEO_PLAY_MODE_2D = 0,
    VIDEO_PLAY_MODE_3D_TB = 1,
    VIDEO_PLAY_MODE_3D_LR = 4,
    VIDEO_PLAY_MODE_360 = 16,
    VIDEO_PLAY_MODE_360_TB = 17,
    VIDEO_PLAY_MODE_360_LR = 20,
    VIDEO_PLAY_MODE_180 = 32,
    VIDEO_PLAY_MODE_180_TB = 33,
    VIDEO_PLAY_MODE_180_LR = 36,
    VIDEO_PLAY_MODE_FISHEYE = 64,
    VIDEO_PLAY_MODE_FISHEYE_TB = 65,
    VIDEO_PLAY_MODE_FISHEYE_LR = 68
}
