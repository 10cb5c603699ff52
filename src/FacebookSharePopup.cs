using UnityEngine;
using System;

/// <summary>
/// Asks whether to share a message and a picture. Yes posts them through the social network and hands its
/// (error, result) to the callback; no calls back with no result. Either answer closes the popup.
/// </summary>
public class FacebookSharePopup : MonoBehaviour {
	
	public UILabel titleLabel;
	public UITexture picture;
	public UILabel yesLabel;
	public UILabel noLabel;
	
	Action<string, object> callback;
	
	public void Initialise (string title, Texture2D sharePicture, Action<string, object> shareCallback, string yes, string no) {
		titleLabel.text = title;
		picture.mainTexture = sharePicture;
		callback = shareCallback;
		if (yes != null) {
			yesLabel.text = yes;
		}
		if (no != null) {
			noLabel.text = no;
		}
	}
	
	public void Answer (bool share) {
		if (share) {
			SocialShare.Post (titleLabel.text, picture.mainTexture as Texture2D, callback);
		}
		else {
			callback (null, null);
		}
		Destroy (gameObject);
	}
}
