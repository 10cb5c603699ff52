using UnityEngine;

/// <summary>
/// The interface sounds, played on this object's AudioSource.
/// </summary>
public class SFX : MonoBehaviour {
	
	public static SFX instance;
	
	public AudioClip click;
	public AudioClip woosh;
	
	void Awake () {
		instance = this;
	}
	
	public void Click () {
		audio.PlayOneShot (click);
	}
	
	public void Woosh () {
		audio.PlayOneShot (woosh);
	}
}
