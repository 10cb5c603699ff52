using UnityEngine;

/// <summary>
/// The map's music, on this object's AudioSource. It stops while a location is played.
/// </summary>
public class Music : MonoBehaviour {
	
	public static Music instance;
	
	void Awake () {
		instance = this;
	}
	
	public void Play () {
		audio.Play ();
	}
	
	public void Stop () {
		audio.Stop ();
	}
}
