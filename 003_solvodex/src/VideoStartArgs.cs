/// <summary>
/// What a file is opened with: its path, play mode (-1 while unset), encryption flag and, for a
/// picture, whether it is panoramic (1) or flat (0). ReadDataBase fills it in from the database.
/// </summary>
public class VideoStartArgs
{
    public string VideoPath;
    public int playmode = -1;
    public int encrypted;
    public int Panoed;
}
