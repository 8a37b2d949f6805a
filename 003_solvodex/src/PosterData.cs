/*
 * Holds one poster's image URLs, text, corner flag and click handler.
 */
using UnityEngine;

public class PosterData {

	public string ImageUrl;
	public string ImageUrl_FG;
	public string ImageText;
	public bool ShowCorner = false;
	public Poster.OnClickDelegate OnClick;
}
