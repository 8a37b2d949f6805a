/*
 * Drives the SD, HD and UD clarity buttons. Start disables any button whose source URL in
 * PlayerPrefs is empty. A click restarts playback from that stored URL at the current play time
 * and shows the loading animation.
 */
using UnityEngine;
using solvodex;

public class VideoClaritySet : VideoSetBtns
{
	protected override void Start()
	{
		base.Start();
		if (string.IsNullOrEmpty(PlayerPrefs.GetString("SDSource")) && transform.Find("SD") != null)
			transform.Find("SD").GetComponent<SolvodexUISimpleButton>().SetInteractible(false);
		if (string.IsNullOrEmpty(PlayerPrefs.GetString("HDSource")) && transform.Find("HD") != null)
			transform.Find("HD").GetComponent<SolvodexUISimpleButton>().SetInteractible(false);
		if (string.IsNullOrEmpty(PlayerPrefs.GetString("UDSource")) && transform.Find("UD") != null)
			transform.Find("UD").GetComponent<SolvodexUISimpleButton>().SetInteractible(false);
	}


	protected override void InitBtnClickHandler(SolvodexUISimpleButton btn)
	{
		// Buttons are matched by GameObject name, and any other name gets no click handler.
		switch (btn.name)
		{
		case "UD":
			btn.OnClick += OnClickUD;
			break;
		case "HD":
			btn.OnClick += OnClickHD;
			break;
		case "SD":
			btn.OnClick += OnClickSD;
			break;
		}
	}

	private void OnClickUD()
	{
		SetPlayUrl(PlayerPrefs.GetString("UDSource"));
	}

	private void OnClickHD()
	{
		SetPlayUrl(PlayerPrefs.GetString("HDSource"));
	}

	private void OnClickSD()
	{
		SetPlayUrl(PlayerPrefs.GetString("SDSource"));
	}

	private void SetPlayUrl(string Url)
	{
		Debug.Log("Set Url is " + Url);
		// Clicking the clarity already playing, or one with no URL, does nothing. Otherwise
		// playback resumes at the current position in seconds.
		if (!string.IsNullOrEmpty(Url) && Url != MonoBehaviourSingleton<VideoPlayer>.Instance.MediaUrl)
		{
			MonoBehaviourSingleton<VideoPlayer>.Instance.Play(Url, MonoBehaviourSingleton<VideoPlayer>.Instance.CurrentPlayTime_s);
			MonoBehaviourSingleton<LoadingAnimationManager>.Instance.StartLoadingAnimation(LoadingCause._Not_Prepared);
		}
	}
}
