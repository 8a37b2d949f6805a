/*
 * Recommendation list on the info window: picking a poster, or pressing Return, closes this list
 * and reloads the info window, either with the poster's content URL or with the starting one.
 */
using UnityEngine;
using solvodex;
public class VideoRecommendWindow_Info : VideoRecommendWindow
{
	/// <summary>
	/// Looked up on every access, so posters added under the layout are always found.
	/// </summary>
	protected override Poster[] Posters { get{ return transform.Find ("VideoRecommendLayout").GetComponentsInChildren<Poster>();} }
	protected override void Start ()
	{ 
		transform.Find ("Return").GetComponent<SolvodexUISimpleButton>().OnClick =OnClickReturn;
	}

	private void OnClickReturn()
	{
		videoInfoWindow.CloseCurrentRecommendWindow ();
		videoInfoWindow.RefreshInfoWindow (videoInfoWindow.StartContentUrl);

	}
		
	protected override void OnPosterClick(PosterData data)
	{
		base.OnPosterClick(data);
		// The poster data is assumed to be HomeItemData here.
		HomeItemData item = (HomeItemData)data;
		videoInfoWindow.CloseCurrentRecommendWindow ();
		videoInfoWindow.RefreshInfoWindow (item.ContentUrl);
	}

}
