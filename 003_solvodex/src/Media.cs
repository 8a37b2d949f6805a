/*
 * Plain data holders for a ranking entry and for a video's details, with no behaviour of their
 * own.
 */
using UnityEngine;

/// <summary>
/// 排行项数据
/// </summary>
public class RankData
{
	///排名
    public int rank;
    public string name;
    public int playedCount;
    public int star;
    public string iconUrl;
    public PosterData link;
    public string Url;
}

public class VideoInfo
{
    public int szCommentatorCount;
    /// <summary>
    /// The flags mix types: isover and is3d are strings, while islive and Video3DType are ints.
    /// </summary>
    public string isover;
    public int Video3DType;
    public string is3d;
    public string id;
    public string landscapeimages;
    public string images;
    public string title;
    public string movietime;
    public string publishdate;
    public string starring;
    public string summary;
    public string szHDSource;
    public string szSDSource;
    public string source;
    public int islive;
}
