/*
 * Message payload types posted through the GUI message center. Each carries only the fields its
 * constructor sets, and the parameterless ones signal an event by their type alone.
 * PlayPreparedMessage is the one PlayerController posts when the video player reports that it is
 * prepared.
 */
using solvodex;

public class PlayVideoMessage : MessageBase
{
    public string playFile;
    public int playMode;
    public int type;

    public PlayVideoMessage(string _playFile, int _playMode, int _type)
    {
        playFile = _playFile;
        playMode = _playMode;
        type = _type;
    }
}

public class PlayStopMessage : MessageBase
{
    public PlayStopMessage()
    {
    }
}

public class PlayPauseMessage : MessageBase
{
    public PlayPauseMessage()
    {
    }
}

public class PlaySeekMessage : MessageBase
{
    public float seekTime;

    public PlaySeekMessage(float _seekTime)
    {
        seekTime = _seekTime;
    }
}

public class PlayPreparedMessage : MessageBase
{
    public PlayPreparedMessage()
    {
    }
}

public class PlayerFreezeMessage : MessageBase
{
    public int playerFreeze;

    public PlayerFreezeMessage(int _playerFreeze)
    {
        playerFreeze = _playerFreeze;
    }
}

public class UserControlMessage : MessageBase
{
    public int userControl;

    public UserControlMessage(int _userControl)
    {
        userControl = _userControl;
    }
}

public class TokenInfoMessage : MessageBase
{
    public string tokenInfo;

    public TokenInfoMessage(string _tokenInfo)
    {
        tokenInfo = _tokenInfo;
    }
}

public class PrevActivityMessage : MessageBase
{
    public PrevActivityMessage()
    {
    }
}
