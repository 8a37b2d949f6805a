/*
 * Finds a child Cover and a child raw image in Start, then fills them from cover data. The cover
 * gets the data, and the effect image loads into the foreground.
 */
using UnityEngine;
using UnityEngine.UI;


class CoverHandle : MonoBehaviour
{

	Cover _cover;
	solvodex.SolvodexUIRawImage _foreGround;
	CoverData _coverData;
	// Use this for initialization
	void Start () {

		_cover = transform.GetComponentInChildren<Cover> ();
		_foreGround= transform.GetComponentInChildren<solvodex.SolvodexUIRawImage> ();
	}
	
	public void SetCoverData(CoverData cover)
	{
		_cover.CoverData = cover;
		// The foreground texture arrives later through the SetIcomImage callback.
		ResourceManager.Instance.LoadTexture (cover.effect_image, SetIcomImage,3);
	}

	void SetIcomImage(Texture tex)
	{
		_foreGround.RawImage = tex;
	}
}
