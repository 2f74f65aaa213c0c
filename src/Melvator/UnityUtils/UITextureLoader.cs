/*
 * Loads a UITexture's image over HTTP. LoadFromServer builds "{GameServerURL}/Img/{fileName}".
 * LoadFromUrl adds or reuses a UITextureLoader on the texture's GameObject, sets its URL and
 * starts a WWW download. When the download ends, its texture is applied, and the widget is
 * optionally resized to pixel-perfect size.
 */
using System.Collections;
using UnityEngine;

namespace Melvator.UnityUtils
{
	public static class UITextureEx
	{
		public static void LoadFromServer(this UITexture target, string fileName, bool makePixelPerfect)
		{
			string url = string.Format("{0}/Img/{1}", Define.GameServerURL, fileName);
			
			LoadFromUrl(target, url, makePixelPerfect);
		}
			
		public static void LoadFromUrl(this UITexture target, string url, bool makePixelPerfect)
		{
			// Reusing one loader per GameObject means a later call changes the url field while an
			// earlier download may still be running.
			UITextureLoader loader = NGUITools.AddMissingComponent<UITextureLoader>(target.gameObject);
			loader.url = url;
		 	loader.makePixelPerfect = makePixelPerfect;
			loader.Load();
		}
	}
    
	public class UITextureLoader : MonoBehaviour
	{
    	public string url;
		public bool makePixelPerfect;

    	private UITexture target;

    	public void Load()
		{
        	target = GetComponent<UITexture>();
			
			// Without a UITexture on the same GameObject, nothing is downloaded.
			if (null == this.target)
			{
				return;
			}
			
        	this.StartCoroutine(this.Loading());
    	}
    
	    private IEnumerator Loading()
		{
        	WWW	www = new WWW(url);
        
			yield return www;
        
			// A download whose URL no longer matches the field was replaced by a later request, so
			// its texture is discarded.
			if (www.url != url)
			{
				www.Dispose();
				yield break;
			}
        
			this.target.mainTexture = www.texture;
			www.Dispose();
			
			if (this.makePixelPerfect)
			{
				this.target.MakePixelPerfect();
			}
    	}
	}
}
