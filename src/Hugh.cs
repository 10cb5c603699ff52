using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The narrator. His lines queue, and while one is on show he blocks input: his full-screen collider takes
/// the tap that dismisses it, and the next queued line follows. When the player dismisses the last one he
/// tells the tutorial to go on.
/// </summary>
public class Hugh : MonoBehaviour {
	
	public static Hugh instance;
	
	public bool blockingInput;
	public Transform figure;
	public UILabel speechLabel;
	
	Queue<KeyValuePair<string, HughExpression>> lines = new Queue<KeyValuePair<string, HughExpression>>();
	
	void Awake () {
		instance = this;
	}
	
	public void SpeakDialogue (string clip) {
		SpeakDialogue (clip, HughExpression.talking);
	}
	
	public void SpeakDialogue (string clip, HughExpression expression) {
		lines.Enqueue (new KeyValuePair<string, HughExpression> (clip, expression));
		if (!blockingInput) {
			ShowNextLine ();
		}
	}
	
	public IEnumerator SpeakDialogue (string clip, HughExpression expression, float delay) {
		yield return new WaitForSeconds (delay);
		SpeakDialogue (clip, expression);
	}
	
	void ShowNextLine () {
		KeyValuePair<string, HughExpression> line = lines.Dequeue ();
		blockingInput = true;
		collider.enabled = true;
		speechLabel.text = "Hugh (" + line.Value + "): " + line.Key;
		iTween.MoveTo (figure.gameObject, iTween.Hash ("position", transform.position, "time", 0.5f));
		AudioClip clip = Resources.Load ("Audio_Hugh/" + line.Key) as AudioClip;
		if (clip != null) {
			audio.clip = clip;
			audio.Play ();
		}
	}
	
	void OnClick () {
		audio.Stop ();
		if (lines.Count > 0) {
			ShowNextLine ();
			return;
		}
		blockingInput = false;
		collider.enabled = false;
		speechLabel.text = string.Empty;
		Tutorial.instance.RecieveMessage (TutorialMessage.next);
	}
	
	/// <summary>
	/// Takes him off the map; his next line brings him back.
	/// </summary>
	public void AnimateOut () {
		iTween.MoveTo (figure.gameObject, iTween.Hash ("position", transform.position - Vector3.up * 2f, "time", 0.5f));
	}
}
