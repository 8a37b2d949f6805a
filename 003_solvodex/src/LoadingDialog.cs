/*
 * Loading dialog that sets its text from a localized string and spins its "LoadImage" child.
 */
using solvodex;
using AlmeVel;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LoadingDialog : PosterWindow
{
	private GameObject _rotateImage;
	private int x;

	protected override void Start ()
	{
		base.Start();
		SolvodexUIText solvodexText = base.transform.Find("LoadingText").GetComponent<SolvodexUIText> ();
		solvodexText.TextString = LocalStrings.Instance().Get(51346);
		_rotateImage = base.transform.Find ("LoadImage").gameObject;
	}

	protected override void Update ()
	{
		base.Update ();
		// x only gives the axis direction, negative z once decremented; the angle is a fixed 3
		// degrees per frame.
		x = x - 10;
		if (_rotateImage != null ) {
			_rotateImage.transform.Rotate(new Vector3 (0, 0, x), 3);
		}
	}
}
