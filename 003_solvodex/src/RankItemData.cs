/*
 * Holds the data for one ranking row; RankingItem invokes OnClickHandle with the row when it is
 * clicked.
 */
using UnityEngine.Networking;
public class RankItemData
{
	public int index;
	public string name;
	public string Url;
	public string imgUrl;
	public int playedCount;
    public int type;
    
	public delegate void OnClick(RankItemData data);
	public OnClick OnClickHandle;
	
}
