/*
 * Each frame, while the assigned player is paused or playing, this puts the player's video texture
 * on this object's material.
 */
using UnityEngine;

	


public class VideoCopyTexture : MonoBehaviour 
{

    public MediaPlayerCtrl m_srcVideo = null;

	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
        if (null != m_srcVideo)
        {
            if (m_srcVideo.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED
                || m_srcVideo.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING)
            {
                // A null texture is skipped, which leaves the current one in place. The inequality
                // check means the material is only written when the player hands out a different
                // texture.
                if (null != m_srcVideo.GetVideoTexture()
                    && transform.GetComponent<MeshRenderer>().material.mainTexture != m_srcVideo.GetVideoTexture())
                {
                    transform.GetComponent<MeshRenderer>().material.mainTexture = m_srcVideo.GetVideoTexture();
                }
            }
        }
    }
}
