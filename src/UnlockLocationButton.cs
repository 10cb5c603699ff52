/*
 * Shows one location name and, when clicked, reopens that location through Main and destroys the
 * popup holding the button.
 */
using UnityEngine;

public class UnlockLocationButton : MonoBehaviour {
	
	public UILabel label;
	
	string location;
	
	public void SetLocation (string loc) {
		location = loc;
		label.text = loc;
	}
	
	void OnClick () {
		SFX.instance.Click ();
		Main.instance.UnlockPreviousLocation (location);
		Destroy (transform.parent.gameObject);
	}
}
