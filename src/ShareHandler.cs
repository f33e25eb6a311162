using UnityEngine;
using SocialConnector;
using System.IO;

/// <summary>
/// Copies an image to the temp cache, then opens the share sheet; Update must be polled each frame
/// to finish.
/// </summary>
public class ShareHandler {
	string _text;
	string _url;
	WWW _www;
	string IMAGEPATH;

	bool isDone = true;

	public ShareHandler(){
		// A fixed file name, so each share overwrites the previous image.
		IMAGEPATH = Application.temporaryCachePath + "/shareimage.png";
	}

	public void Share(string text, string url, string srcimagepath){
		_text = text;
		_url = url;
		_www = new WWW(srcimagepath);
		isDone = false;

		Debug.Log(_text);
		Debug.Log(_url);
		Debug.Log(srcimagepath);
		Debug.Log(IMAGEPATH);
	}

	public void Update(){
		// isDone starts true, so Update does nothing until Share is called.
		if(isDone) return;
		if(!_www.isDone)return;

		isDone = true;

		// The native share reads from a file path, so the downloaded bytes are written out first;
		// a failed read shares nothing.
		if (string.IsNullOrEmpty(_www.error)) {
			File.WriteAllBytes(IMAGEPATH, _www.bytes);
			SocialConnector.SocialConnector.Share( _text, _url, IMAGEPATH);
		}
		
		_www.Dispose();
		_www = null;
	}
}
