/// <summary>
/// The frame layout inside an overview band (values below 16). _3D_LR is 4 and the server's
/// plain 3D type 1 is _3D_TB (VideoInfoWindow.UpdateContent adds these to the band).
/// </summary>
public enum VideoParticularType
{
    _2D = 0,
    _3D_TB = 1,
    _3D_BT = 2,
    _3D_RL = 3,
    _3D_LR = 4
}
