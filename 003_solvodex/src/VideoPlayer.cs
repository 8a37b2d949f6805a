/*
 * Wraps an FFMPEGPlayer component on the same GameObject, adding one on first use if none exists,
 * and forwards playback calls and properties to it. Update polls the decoder state every frame and
 * turns state changes into one-shot events. Subscribers attach to the public delegate fields with
 * += and detach with -=.
 */
using UnityEngine;

public class VideoPlayer : MonoBehaviourSingleton<VideoPlayer>
{
	private FFMPEGPlayer _currentPlayer;
	
	public delegate void OnFrameAvailableDelegate();

	public OnFrameAvailableDelegate _onFrameAvailable;
	
	public delegate void OnPreparedDelegate();
	
	public OnPreparedDelegate _OnPrepared;
	
	public delegate void OnPlayCompleteDelegate();
	
	public OnPlayCompleteDelegate _OnPlayComplete;
	
	public delegate void OnSeekCompleteDelegate();
	public OnSeekCompleteDelegate _OnSeekComplete;

	private bool _prepared;
	private bool _seeking;
	private bool _complete;

	private FFMPEGPlayer currentPlayer {
		get{
			// GetComponent runs on every access, and AddComponent is called only when the object
			// has no FFMPEGPlayer yet.
			if((_currentPlayer = GetComponent<FFMPEGPlayer>()) == null){
				_currentPlayer = gameObject.AddComponent<FFMPEGPlayer>();
			}			
			return _currentPlayer;
		}
	}
	
	/// <summary>
	/// Raises the events from the decoder's state: prepared once it has started after its start seek, a seek
	/// complete when a seek ends, play complete when it reaches the end, and a frame each frame it plays.
	/// </summary>
	void Update()
	{
		DECODER_STATE state = currentPlayer.getDecoderState();
		// The ordered comparison depends on the enum's values: any state below START counts as not
		// prepared.
		if (state < DECODER_STATE.DECODER_STATE_START)
		{
			// Dropping below START re-arms the prepared event, so every new start raises it again.
			_prepared = false;
		}
		else if (!_prepared)
		{
			_prepared = true;
			if (_OnPrepared != null) _OnPrepared();
		}
		// Seek complete fires only on the frame IsSeeking turns from true to false.
		if (_seeking && !IsSeeking && _OnSeekComplete != null) _OnSeekComplete();
		_seeking = IsSeeking;
		// Play complete fires once on reaching EOF and is re-armed only after the state leaves
		// EOF.
		if (state == DECODER_STATE.DECODER_STATE_EOF && !_complete && _OnPlayComplete != null) _OnPlayComplete();
		_complete = state == DECODER_STATE.DECODER_STATE_EOF;
		if (IsPlaying && _onFrameAvailable != null) _onFrameAvailable();
	}

	public bool IsPlaying{
		get{
			return currentPlayer.IsPlaying;
		}
	}

	public bool IsReady{
		get{
			return currentPlayer.IsReady;
		}
	}
	
	public bool ShouldPause{
		get{
			return currentPlayer.ShouldPause;
		}
		set{
			currentPlayer.ShouldPause = value;
		}
	}
	
	public bool IsSeeking{
		get{
			return currentPlayer.IsSeeking;
		}
	}
	
	public bool StartSeekComplete{
		get{
			return currentPlayer.StartSeekComplete;
		}
	}

	public string MediaUrl{
		get{
			return currentPlayer.MediaUrl;
		}
	}
	
	public float CurrentPlayTime_s{
		get{
			return currentPlayer.Current_s;		
		}
	}
	
	public float VideoDuration_s{
		get{
			return currentPlayer.Duration_s;		
		}
	}

	public float BufferedTime{
		get{
			// Always 0; buffering is not reported.
			return 0.0f;
		}
	}

	public float SourceVideoRatio{
		get{
			return currentPlayer.SourceVideoRatio;
		}
	}
	
	public GameObject[] RenderGameobjects
	{
		get{
			return currentPlayer.RenderingObjects;
		}
		set{
			if(currentPlayer == null)
			{
				Debug.Log("NullR _currentPlayer is null");
			}
			currentPlayer.RenderingObjects = value;
		}
	}
	
	public void LoopVideo()
	{
		currentPlayer.LoopVideo();
	}

	public void Play(string Url, float startTime)
	{
		currentPlayer.MediaUrl = Url;
		// MediaUrl is set before Play, so MediaUrl reports the new URL.
		currentPlayer.Play(Url, startTime);		
	}

	public void Seek(float time_s)
	{
		currentPlayer.Seek(time_s);
	}

	public void Pause()
	{
		currentPlayer.Pause();
	}
	
	public void Resume()
	{
		currentPlayer.Resume();
	}

	public void SetTexture(Texture2D tex) {
		currentPlayer.SetTexture(tex);
	}

	public void SetAudioVolume(float percent)
	{
		// Converts a 0–100 percent to the player's 0–1 range, e.g. 80 becomes 0.8.
		currentPlayer.setVolume (percent / 100.0f);
	}

	public int GetAudioVolume()
	{
		// The value is truncated to whole percent and then rounded to the nearest ten, e.g. 0.47
		// gives 47, then 4.7, and 50; 0.449 gives 44 and 40.
		int volume =(int)( currentPlayer.getVolume () * 100);
		// Mathf.RoundToInt sends a .5 to the even integer, so 45 gives 40 and 55 gives 60.
		volume = Mathf.RoundToInt ((float)volume / 10) * 10;
		return volume;
	}
}
