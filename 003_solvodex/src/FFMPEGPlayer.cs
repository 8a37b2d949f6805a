/*
 * Wraps the ViveMediaDecoder base class in a simpler player API: properties read decoder state,
 * the current time, the duration and the resolution, and the actions forward to the base decoder
 * calls. Playback starts through Play, which resets the decoder before loading a new URL, and
 * looping replays the current MediaUrl from zero.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FFMPEGPlayer : ViveMediaDecoder
{
	public bool IsPlaying
	{
		get {
			return this.isPlaying();
		}
	}

	public bool IsReady
	{
		get
		{
			// Compares enum ordinals, so any state at or past DECODER_STATE_INITED counts as
			// ready.
			return (int)this.getDecoderState() >= (int)DECODER_STATE.DECODER_STATE_INITED;
		}
	}

	public bool IsSeeking
	{
		get
		{
			return this.isSeeking();
		}
	}

	public bool StartSeekComplete
	{
		get
		{
			// True once the decoder has reached the seek-request stage or beyond and is no longer
			// seeking.
			return (int)this.getDecoderState() >= (int)DECODER_STATE.DECODER_STATE_REQUEST_SEEK && !IsSeeking;
		}
	}

	public bool ShouldPause
	{
		get
		{
			// The getter always returns false, and the setter discards the value.
			return false;
		}
		set
		{
		}
	}

	public string MediaUrl
	{
		get
		{
			return base.mediaPath;
		}
		set
		{
			base.mediaPath = value;
		}
	}

	public float Current_s
	{
		get
		{
			return this.getVideoCurrentTime();
		}
	}

	public float Duration_s
	{
		get
		{
			return this.videoTotalTime;
		}
	}

	public float SourceVideoRatio
	{
		get
		{
			int w = -1, h = -1;
			this.getVideoResolution (ref w, ref h);
			// Height over width, so 1920x1080 gives 1080 / 1920 = 0.5625.
			return h * 1.0f / w;
		}
	}

	public GameObject[] RenderingObjects
	{
		get
		{
			return this._renderingObjects;
		}
		set
		{
			this._renderingObjects = value;
		}
	}


	//Actions
	public void Play(string Url, float startTime)
	{
		// The running decode is stopped before the decoder is initialised on the new URL.
		this.stopDecoding ();
		this.initDecoder (Url, false);
		this.StartPlayTime = startTime;
	}

	public void Seek(float time_s)
	{
		Debug.Log ("Time to seek is " + time_s);
		this.setSeekTime (time_s);
	}

	public void Pause()
	{
		this.setPause ();
	}

	public void Resume()
	{
		this.setResume();
	}

	public void LoopVideo()
	{
		StartCoroutine (_Loop ());
	}

	public void SetTexture(Texture2D tex)
	{

	}


	IEnumerator _Loop()
	{
		// Waits one frame before restarting the current MediaUrl at time 0.
		yield return null;

		Play (this.MediaUrl, 0);
	}

}
