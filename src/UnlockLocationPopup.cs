using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Offers reopening every location whose saved points meet the forage quota, the first three when
/// all four do. Uses three button slots: one location uses the centre slot; two use the outer
/// slots, each moved 30 units inward.
/// </summary>
public class UnlockLocationPopup : MonoBehaviour {

	public UnlockLocationButton[] buttons;
	
	List<string> locations;

	void Start () {
		
		locations = new List<string>();
		
		float forageQuota = Main.instance.forageQuota;
		
		if (PlayerPrefs.GetInt ("Kitchen Points") >= forageQuota) {
			locations.Add ("Kitchen");
		}
		
		if (PlayerPrefs.GetInt ("Garden Points") >= forageQuota) {
			locations.Add ("Garden");
		}
		
		if (PlayerPrefs.GetInt ("Hedgerow Points") >= forageQuota) {
			locations.Add ("Hedgerow");
		}
		
		if (PlayerPrefs.GetInt ("Orchard Points") >= forageQuota) {
			locations.Add ("Orchard");
		}
		
		if (locations.Count == 1) {
			buttons[0].gameObject.SetActiveRecursively (false);
			buttons[1].SetLocation (locations[0]);
			buttons[2].gameObject.SetActiveRecursively (false);
		} else if (locations.Count == 2) {
			buttons[0].SetLocation (locations[0]);
			buttons[0].transform.localPosition += Vector3.right * 30f;
			
			buttons[1].gameObject.SetActiveRecursively (false);
			
			buttons[2].transform.localPosition -= Vector3.right * 30f;
			buttons[2].SetLocation (locations[1]);
		} else if (locations.Count >= 3) {
			buttons[0].SetLocation (locations[0]);
			buttons[1].SetLocation (locations[1]);
			buttons[2].SetLocation (locations[2]);
		} else {
			Destroy (gameObject);
		}
	}
	
	void Update () {
	}
}
