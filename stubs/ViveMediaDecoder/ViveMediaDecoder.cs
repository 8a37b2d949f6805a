// Stand-in for the ViveMediaDecoder plug-in (a native video decoder component): plain replacement so the
// project's code runs; not the real decoder. Nothing is opened or decoded: it keeps the state FFMPEGPlayer asks
// of it (path, decoder state, clock, pause, seek, volume) and advances the clock while it plays.
using UnityEngine;

public class ViveMediaDecoder : MonoBehaviour
{
    public string mediaPath;

    /// <summary>
    /// Length of the media in seconds. No file is read, so it stays 0 unless set.
    /// </summary>
    public float videoTotalTime;

    /// <summary>
    /// Where playback starts once the decoder is initialised.
    /// </summary>
    public float StartPlayTime { get; set; }

    protected GameObject[] _renderingObjects;

    private DECODER_STATE _state = DECODER_STATE.DECODER_STATE_NOT_INITIALIZED;
    private float _currentTime;
    private bool _isPaused;
    private bool _isSeeking;
    private float _seekTime;
    private float _volume = 1.0f;

    public void initDecoder(string path, bool enableAllAudioCh)
    {
        mediaPath = path;
        _currentTime = 0;
        _isPaused = false;
        _isSeeking = false;
        _state = DECODER_STATE.DECODER_STATE_INITED;
    }

    public void stopDecoding()
    {
        _currentTime = 0;
        _isSeeking = false;
        _state = DECODER_STATE.DECODER_STATE_NOT_INITIALIZED;
    }

    public DECODER_STATE getDecoderState()
    {
        return _state;
    }

    public bool isPlaying()
    {
        return _state == DECODER_STATE.DECODER_STATE_START && !_isPaused;
    }

    public bool isSeeking()
    {
        return _isSeeking;
    }

    /// <summary>
    /// The seek lands on the next frame; until then isSeeking is true.
    /// </summary>
    public void setSeekTime(float seekTime)
    {
        _seekTime = seekTime;
        _isSeeking = true;
    }

    public void setPause()
    {
        _isPaused = true;
    }

    public void setResume()
    {
        _isPaused = false;
    }

    public float getVideoCurrentTime()
    {
        return _currentTime;
    }

    /// <summary>
    /// No frame is decoded, so no size is known and the arguments are left as they are.
    /// </summary>
    public void getVideoResolution(ref int width, ref int height)
    {
    }

    public void setVolume(float vol)
    {
        _volume = Mathf.Clamp01(vol);
    }

    public float getVolume()
    {
        return _volume;
    }

    /// <summary>
    /// After init the decoder first seeks to StartPlayTime, then plays: the clock runs while it is
    /// not paused and stops at the end when the length is known.
    /// </summary>
    void Update()
    {
        if (_state == DECODER_STATE.DECODER_STATE_INITED)
        {
            setSeekTime(StartPlayTime);
            _state = DECODER_STATE.DECODER_STATE_REQUEST_SEEK;
            return;
        }
        if (_isSeeking)
        {
            _currentTime = _seekTime < 0 ? 0 : _seekTime;
            if (videoTotalTime > 0 && _currentTime > videoTotalTime)
            {
                _currentTime = videoTotalTime;
            }
            _isSeeking = false;
            if (_state == DECODER_STATE.DECODER_STATE_REQUEST_SEEK)
            {
                _state = DECODER_STATE.DECODER_STATE_START;
            }
            return;
        }
        if (isPlaying())
        {
            _currentTime += Time.deltaTime;
            if (videoTotalTime > 0 && _currentTime > videoTotalTime)
            {
                _currentTime = videoTotalTime;
            }
        }
    }
}
