// Stand-in for the ViveMediaDecoder plug-in (a native video decoder component): plain replacement so the
// project's code runs; not the real decoder. Nothing is decoded: it reads the media's length from its MP4 movie
// header, keeps the state FFMPEGPlayer asks of it (path, decoder state, clock, pause, seek, volume) and advances the
// clock while it plays, up to the end.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using UnityEngine;

public class ViveMediaDecoder : MonoBehaviour
{
    public string mediaPath;

    /// <summary>
    /// Length of the media in seconds, read from the media when the decoder is initialised; 0 when unknown.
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
        videoTotalTime = ReadDuration(path);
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
            if (_state == DECODER_STATE.DECODER_STATE_REQUEST_SEEK || _state == DECODER_STATE.DECODER_STATE_EOF)
            {
                _state = DECODER_STATE.DECODER_STATE_START;
            }
            return;
        }
        if (isPlaying())
        {
            _currentTime += Time.deltaTime;
            if (videoTotalTime > 0 && _currentTime >= videoTotalTime)
            {
                _currentTime = videoTotalTime;
                _state = DECODER_STATE.DECODER_STATE_EOF;
            }
        }
    }

    /// <summary>
    /// The duration in the movie header (moov/mvhd) of an MP4 file or stream, over its time scale; 0 when the media
    /// cannot be read or has no movie header.
    /// </summary>
    private static float ReadDuration(string path)
    {
        try
        {
            using (Stream stream = path.StartsWith("http") ? new HttpClient().GetStreamAsync(path).Result : File.OpenRead(path.Replace("file://", string.Empty)))
            {
                return Math.Max(0f, FindMovieHeader(new BinaryReader(stream), long.MaxValue));
            }
        }
        catch (Exception)
        {
            return 0;
        }
    }

    // Reads the boxes (size, type, content) within the given length; -1 when no movie header is among them.
    private static float FindMovieHeader(BinaryReader reader, long length)
    {
        for (long read = 0; read + 8 <= length;)
        {
            long size = ReadBigEndian(reader, 4);
            string type = Encoding.ASCII.GetString(reader.ReadBytes(4));
            long header = 8;
            if (size == 1)
            {
                size = ReadBigEndian(reader, 8);
                header = 16;
            }
            // The end of the media, or a last box that runs to its end.
            if (size < header)
            {
                return -1;
            }
            read += size;
            if (type == "moov")
            {
                float duration = FindMovieHeader(reader, size - header);
                if (duration >= 0)
                {
                    return duration;
                }
            }
            else if (type == "mvhd")
            {
                // Version 1 has 64-bit times and duration, version 0 32-bit ones.
                int width = reader.ReadByte() == 1 ? 8 : 4;
                reader.ReadBytes(3 + 2 * width);
                long timeScale = ReadBigEndian(reader, 4);
                return timeScale > 0 ? (float)ReadBigEndian(reader, width) / timeScale : 0;
            }
            else
            {
                for (long left = size - header; left > 0;)
                {
                    int skipped = reader.ReadBytes((int)Math.Min(left, 65536)).Length;
                    if (skipped == 0)
                    {
                        return -1;
                    }
                    left -= skipped;
                }
            }
        }
        return -1;
    }

    private static long ReadBigEndian(BinaryReader reader, int count)
    {
        long value = 0;
        foreach (byte b in reader.ReadBytes(count))
        {
            value = (value << 8) | b;
        }
        return value;
    }
}
