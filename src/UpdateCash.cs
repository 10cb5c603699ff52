/*
 * Refreshes the label with Main's cash total every frame.
 */
using UnityEngine;

public class UpdateCash : MonoBehaviour {
	
	public UILabel label;

	void Update () {
		label.text = "Total Credits: " + Main.instance.cash;
	}
}
