// Stand-in for the ViveMediaDecoder plug-in's decoder state: plain replacement so the project's code runs; not the
// real decoder. The order counts: FFMPEGPlayer treats every state from INITED on as ready, and from REQUEST_SEEK
// on (with no seek running) as past the start seek. EOF: the clock reached the end of the media.
public enum DECODER_STATE
{
    DECODER_STATE_NOT_INITIALIZED,
    DECODER_STATE_INITED,
    DECODER_STATE_REQUEST_SEEK,
    DECODER_STATE_START,
    DECODER_STATE_EOF
}
