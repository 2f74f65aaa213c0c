// Stand-in for the MediaPlayerCtrl video plug-in: there is no video to show, so playing ends at once.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_STATE
    {
        NOT_READY,
        PLAYING,
        PAUSED,
        END
    }

    MEDIAPLAYER_STATE state = MEDIAPLAYER_STATE.NOT_READY;

    public void Play()
    {
        state = MEDIAPLAYER_STATE.END;
    }

    // Playing has already ended, so there is nothing to pause.
    public void Pause()
    {
    }

    public void UnLoad()
    {
        state = MEDIAPLAYER_STATE.NOT_READY;
    }

    public MEDIAPLAYER_STATE GetCurrentState()
    {
        return state;
    }

    public Texture2D GetVideoTexture()
    {
        return null;
    }
}
