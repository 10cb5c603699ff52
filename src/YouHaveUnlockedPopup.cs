/*
 * Pops in on start. A click tells the tutorial that play was pressed, clears Main's season-popup
 * flag and shrinks the popup before Kill destroys it.
 */
using UnityEngine;

public class YouHaveUnlockedPopup : MonoBehaviour {

	void Start () {
		SFX.instance.Woosh ();
		iTween.ScaleFrom (gameObject, iTween.Hash ("scale", Vector3.one * 0.00001f, "time", 0.5f, "easetype", iTween.EaseType.easeOutElastic));
	}

	void OnClick () {
		// Ignores clicks within 0.5 s of the last button press recorded in Main.
		if (Time.timeSinceLevelLoad < Main.instance.lastButtonPress + 0.5f) {
			return;
		}
		Main.instance.lastButtonPress = Time.timeSinceLevelLoad;
		Main.instance.showingSeasonPopup = false;
		Tutorial.instance.RecieveMessage (TutorialMessage.pressedPlay);
		SFX.instance.Click ();
		SFX.instance.Woosh ();
		iTween.ScaleTo (gameObject, iTween.Hash ("scale", Vector3.one * 0.00001f, "time", 0.5f, "oncomplete", "Kill"));
	}
	
	void Kill () {
		Destroy (gameObject);
	}
}
