using UnityEngine;
using System.Collections;

/// <summary>
/// An energy sprite flying from the energy bar to a location: after its delay it moves through the three
/// points of its path, then destroys itself.
/// </summary>
public class AnimatedResource : MonoBehaviour {
	
	public float legTime = 0.2f;
	
	public void Animate (Vector3[] path, float delay) {
		StartCoroutine (FollowPath (path, delay));
	}
	
	IEnumerator FollowPath (Vector3[] path, float delay) {
		yield return new WaitForSeconds (delay);
		foreach (Vector3 point in path) {
			iTween.MoveTo (gameObject, iTween.Hash ("position", point, "time", legTime));
			yield return new WaitForSeconds (legTime);
		}
		Destroy (gameObject);
	}
}
