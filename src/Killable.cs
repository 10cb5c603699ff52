using UnityEngine;

/// <summary>
/// For the objects that a tween shrinks away with oncomplete "Kill".
/// </summary>
public class Killable : MonoBehaviour {
	
	void Kill () {
		Destroy (gameObject);
	}
}
