/*
 * Manual harness for texture loading and release: pressing 1 or lifting a touch reloads two remote
 * images into RawImages. Each reload cancels the pending requests and destroys the old textures
 * first. Update also gives the TextureManager one ProcessOneResult call per frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class Test : MonoBehaviour {

	public RawImage _image1;
	public RawImage _image2;
	TextureManager _manager;
	ResourceManager.TextureRequest _req1;
	ResourceManager.TextureRequest _req2;
	// Use this for initialization
	void Start () {
	
		_manager = new TextureManager ();
	}

	void LoadTextures()
	{
		// Unused assets are unloaded, and the earlier requests cancelled, before new loads start,
		// so an earlier callback cannot overwrite the new textures.
		Resources.UnloadUnusedAssets ();
		if (_req1 != null)
			_req1.Cancel ();

		if (_req2 != null)
			_req2.Cancel ();

		// Unity's shared built-in white texture is skipped; only loaded textures are destroyed.
		if (_image1.texture != null && _image1.texture != Texture2D.whiteTexture) {
			Debug.Log ("TestLeak: destroy texture");
			Destroy (_image1.texture);
		}

		if (_image2.texture != null && _image2.texture != Texture2D.whiteTexture) {
			Debug.Log ("TestLeak: destroy texture");
			Destroy (_image2.texture);
		}

		Debug.Log ("TestLeak: request texture");
		_req1 = ResourceManager.Instance.LoadTexture ("https://timgsa.baidu.com/timg?image&quality=80&size=b9999_10000&sec=1489488848488&di=7e0f86ff0114b43d9a4415378641a55b&imgtype=0&src=http%3A%2F%2Fpic4.nipic.com%2F20090906%2F2096525_074602083363_2.jpg",
			(tex) => {
				Debug.Log ("TestLeak: get texture");
				// The callback puts the loaded texture on the first image, and the next reload
				// destroys it.
				_image1.texture = tex;
			}, 3);

		Debug.Log ("TestLeak: request texture");
		_req2 = ResourceManager.Instance.LoadTexture ("https://timgsa.baidu.com/timg?image&quality=80&size=b9999_10000&sec=1491825571095&di=b71becdab92e5c04ae7c8fd5deb2627f&imgtype=0&src=http%3A%2F%2Fd.lanrentuku.com%2Fdown%2Fpng%2F0904%2Fnaruto%2Fnaruto-09.png",
			(tex) => {
				Debug.Log ("TestLeak: get texture");
				_image2.texture = tex;

			}, 3);
	}
	
	// Update is called once per frame
	void Update () {

		// Runs every frame, before the input checks.
		_manager.ProcessOneResult ();

		if (Input.GetKeyUp (KeyCode.Alpha1))
			LoadTextures ();

		if (Input.touchCount > 0)
		{
			if (Input.GetTouch (0).phase == TouchPhase.Ended)
				LoadTextures ();
		}
	}
}
