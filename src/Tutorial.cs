/*
 * Runs the first-play tutorial as a step machine. Other code reports events through
 * RecieveMessage, which matches the current tutorialStep and message, plays a Hugh dialogue and
 * usually advances the step through SetTutorialStep. SetTutorialStep saves the step in
 * PlayerPrefs, so StartTutorial can resume from that point. Green pointer arrows come from
 * ShowGreenArrow coroutines, and only the newest is kept in arrowInstance. Some one-off hints
 * (scrapbook, energy, cash, magnifier) depend on their own PlayerPrefs flags rather than the step.
 */
using UnityEngine;
using System.Collections;

public class Tutorial : MonoBehaviour {
	
	public static Tutorial instance;
	
	public bool tutorialActive;
	
	public Hugh hugh;
	
	public GameObject greenArrow;
	
	public Main mainScript;
	public HiddenObjectGame gameInstance;
	
	public int tutorialStep;
	
	GameObject arrowInstance;

	public UILabel tutorialText;

	void Start () {
		// Other scripts reach the tutorial through this static, so it is null until this Start has
		// run.
		instance = this;
	}
	
	public IEnumerator StartTutorial () {
		// Polls every 0.25 s until no IAP or notification popup is showing and the notification
		// popup has been shown at least once.
		while (mainScript.showingIAPPopup || mainScript.showingNotificationPopup || PlayerPrefs.GetInt ("ShowedNotificationPopup") == 0) {
			yield return new WaitForSeconds (0.25f);
		}
		tutorialActive = true;
		// GetInt returns 0 for a missing key, so a fresh install starts at step 0.
		tutorialStep = PlayerPrefs.GetInt ("TutorialStep");
		RecieveMessage (TutorialMessage.tutorialStarted);
		if (tutorialActive && tutorialStep < 10) {
			// Keeps the garden location button hidden until the tutorial reaches step 10.
			mainScript.map.locationButtons[(int)LocationID.garden].gameObject.SetActiveRecursively (false);
		}
	}
	
	public void RecieveMessage (TutorialMessage m) {
		// The first matching branch wins. Most step branches also accept the enum's default value.
		// At step 7, a default message is caught by the closedScrapbook branch before the step 7/8
		// startedGame branch.
		if (tutorialStep == 0 && (m == TutorialMessage.tutorialStarted || m == default (TutorialMessage))) {
			hugh.SpeakDialogue ("audio_001");
			SetTutorialStep (tutorialStep + 1, false);
		} else if (tutorialStep == 1 && (m == TutorialMessage.pressedPlay || m == default (TutorialMessage))) {
			hugh.SpeakDialogue ("audio_002");
			SetTutorialStep (tutorialStep + 1, false);
		} else if (tutorialStep == 2 && (m == TutorialMessage.startedGame || m == default (TutorialMessage))) {
			hugh.SpeakDialogue ("audio_003");
			SetTutorialStep (tutorialStep + 1, false);
			StartCoroutine (ShowGreenArrow (new Vector3 (0f, -0.6f, -2.75f), 2f, false, 10f, true));
		} else if (tutorialStep == 3 && (m == TutorialMessage.next || m == default (TutorialMessage))) {
			hugh.SpeakDialogue ("audio_004");
			// Jumps from step 3 to 5, so step 4 is never reached.
			SetTutorialStep (5, false);
		} else if (tutorialStep == 5 && m == TutorialMessage.clickedInGameItem) { 
			hugh.SpeakDialogue ("audio_006");
			// Unlike most steps, step 5 needs a real in-game item click, not the default message.
			SetTutorialStep (tutorialStep + 1, true);
			tutorialText.text = string.Empty;
		} else if (tutorialStep == 6 && (m == TutorialMessage.wonGame || m == default (TutorialMessage))) {
			KillArrow ();
			StartCoroutine (ShowGreenArrow (new Vector3 (-0.75f, -0.433f, -2.75f), 3.5f, false, 10f, true));
			StartCoroutine (hugh.SpeakDialogue ("audio_007", HughExpression.tea, 3));					
			SetTutorialStep (tutorialStep + 1, true);
		} else if (m == TutorialMessage.clickedScrapbook && PlayerPrefs.GetInt ("PlayedScrapbookDialogue") != 1) {
			KillArrow ();
			hugh.SpeakDialogue ("audio_008");
			PlayerPrefs.SetInt ("PlayedScrapbookDialogue", 1);
		} else if (tutorialStep == 7 && (m == TutorialMessage.closedScrapbook || m == default (TutorialMessage))) {
			KillArrow ();
			// After a restart at this step there is no level to replace.
			if (gameInstance != null) {
				Destroy (gameInstance.gameObject);
			}
			// The step stays 7, so the next startedGame from this spawned game reaches the step
			// 7/8 branch and moves on to 9.
			StartCoroutine (mainScript.SpawnGame (0, 0, false));
			Invoke ("ShowGreenArrowOnHintBar", 0.5f);
		} else if ((tutorialStep == 8 || tutorialStep == 7) && (m == TutorialMessage.startedGame || m == default (TutorialMessage))) {
			KillArrow ();			
			hugh.SpeakDialogue ("audio_009", HughExpression.happy);
			SetTutorialStep (9, false);
			Invoke ("ShowGreenArrowOnHintBar", 0.5f);
		} else if (tutorialStep == 9 && (m == TutorialMessage.next || m == TutorialMessage.clickedHint || m == default (TutorialMessage))) {
			hugh.SpeakDialogue ("audio_011", HughExpression.excited);
			SetTutorialStep (tutorialStep + 1, false);
		} else if (tutorialStep == 10 && (m == TutorialMessage.clickedInGameItem || m == default (TutorialMessage))) {
			hugh.SpeakDialogue ("audio_054", HughExpression.excited);
			SetTutorialStep (tutorialStep + 1, false);
		} else if (tutorialStep == 11 && (m == TutorialMessage.finishedGame || m == default (TutorialMessage))) {
			hugh.SpeakDialogue ("audio_012", HughExpression.excited);
			SetTutorialStep (tutorialStep + 1, true);
		} else if (tutorialStep == 12 && m == TutorialMessage.clickedInGameItem && PlayerPrefs.GetInt ("PlayedBonusTutorial") == 0) { 
			PlayerPrefs.SetInt ("PlayedBonusTutorial", 1);
			hugh.SpeakDialogue ("audio_010", HughExpression.excited);
			ShowGreenArrowOnBonusBar ();
		} else if (tutorialStep == 12 && (m == TutorialMessage.finishedGame || m == default (TutorialMessage))) {
			hugh.SpeakDialogue ("audio_013", HughExpression.excited);
			SetTutorialStep (tutorialStep + 1, true);
		} else if (tutorialStep == 13 && (m == TutorialMessage.levelledUp || m == default (TutorialMessage))) {
			// Random.Range with int arguments excludes the upper bound, so this picks audio_015,
			// audio_016 or audio_017.
			hugh.SpeakDialogue ("audio_0"+Random.Range (15, 18), HughExpression.excited);
			hugh.SpeakDialogue ("audio_014", HughExpression.excited);
			tutorialActive = false;
			PlayerPrefs.SetInt ("PlayedTutorial", 1);
			// Set directly, without SetTutorialStep, so the stored step stays 13 and only
			// "PlayedTutorial" records the finish.
			tutorialStep = (int)TutorialMessage.completedTutorial;
		} else if (PlayerPrefs.GetInt ("PlayedEnergyTutorial") == 0 && (m == TutorialMessage.usedEnergy || m == TutorialMessage.freeEnergy || m == TutorialMessage.clickedLockedLocation)) {
			// Triggered by using energy, getting free energy or clicking a locked location,
			// whichever comes first, and only once.
			hugh.SpeakDialogue ("audio_055", HughExpression.happy);
			PlayerPrefs.SetInt ("PlayedEnergyTutorial", 1);
		} else if (PlayerPrefs.GetInt ("PlayedCashTutorial") == 0 && m == TutorialMessage.openedCashMenu) {
			hugh.SpeakDialogue ("audio_056", HughExpression.happy);
			PlayerPrefs.SetInt ("PlayedCashTutorial", 1);
		} else if (m == TutorialMessage.showMagnifierTutorial) {
			// The dialogue plays every time, but the on-screen hint text is set only the first
			// time.
			hugh.SpeakDialogue("audio_005", HughExpression.welcoming);
			if (PlayerPrefs.GetInt ("ShownMagnifierTutorial") == 0) {
				PlayerPrefs.SetInt ("ShownMagnifierTutorial", 1);
				tutorialText.text = "Tap and hold the screen to bring up the magnifying glass!";
			}
		}
	}
	
	/// <summary>
	/// Kills any existing arrow first, so only one arrow exists at a time. With kill set, it stays
	/// until Hugh stops blocking input, then three seconds more, unless a newer arrow has replaced
	/// it; duration is not read.
	/// </summary>
	IEnumerator ShowGreenArrow (Vector3 position, float delay, bool pointingUp, float duration, bool kill) {
		yield return new WaitForSeconds (delay);
		KillArrow ();
		// Takes z from the prefab, so the z of the position argument has no effect.
		arrowInstance = Instantiate (greenArrow, new Vector3 (position.x, position.y, greenArrow.transform.position.z), Quaternion.identity) as GameObject;
		// Keeps this arrow's own reference, so the delayed kill below only removes it if no newer
		// arrow has taken arrowInstance.
		GameObject arrow = arrowInstance;
		// Parented to the camera so the arrow moves with the view.
		arrowInstance.transform.parent = Camera.main.transform;
		if (pointingUp) {
			arrowInstance.transform.Rotate (Vector3.forward * 180f);
			// An upward-pointing arrow is turned 180 degrees and bobs 0.1 units down, ping-ponging
			// every 0.5 s. Otherwise it bobs 0.1 units up.
			iTween.MoveTo (arrowInstance, iTween.Hash ("position", arrowInstance.transform.position - Vector3.up * 0.1f, "time", 0.5f, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeOutBounce));
		} else {
			iTween.MoveTo (arrowInstance, iTween.Hash ("position", arrowInstance.transform.position + Vector3.up * 0.1f, "time", 0.5f, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeOutBounce));
		}
		// Also pulses between full and 95% scale.
		iTween.ScaleTo (arrowInstance, iTween.Hash ("scale", arrowInstance.transform.localScale * 0.95f, "time", 0.5f, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeInOutSine));
		
		if (kill) {
			while (hugh.blockingInput) {
				yield return new WaitForSeconds (0.25f);
			}
			yield return new WaitForSeconds (3f);
			Debug.Log ("kill arrow after three seconds");
			if (arrowInstance == arrow) {
				KillArrow ();
			}
		}
	}
	
	void ShowGreenArrowOnHintBar () {
		KillArrow ();
		// Places the arrow 0.5 units right of the hint bar. This reads gameInstance, so a game
		// must exist when it runs.
		Vector3 position = new Vector3 (gameInstance.hintBar.transform.position.x + 0.5f, gameInstance.hintBar.transform.position.y, greenArrow.transform.position.z);
		StartCoroutine (ShowGreenArrow (position, 0f, true, 8f, true));
	}
	
	void ShowGreenArrowOnBonusBar () {
		KillArrow ();
		// Places the arrow 0.5 units left of the game's time bar.
		Vector3 position = new Vector3 (gameInstance.timeBar.transform.position.x - 0.5f, gameInstance.timeBar.transform.position.y, greenArrow.transform.position.z);
		StartCoroutine (ShowGreenArrow (position, 0f, true, 5f, true));
	}
	
	/// <summary>
	/// Destroys the current arrow. The field is not cleared, but Unity compares a destroyed object
	/// as equal to null afterwards.
	/// </summary>
	public void KillArrow () {
		if (arrowInstance != null) {
			Destroy (arrowInstance);
		}
	}
	
	/// <summary>
	/// Sends TutorialMessage.next once delay seconds have passed.
	/// </summary>
	IEnumerator RecieveMessageWithDelay (TutorialMessage m, float delay) {
		yield return new WaitForSeconds (delay);
		RecieveMessage (TutorialMessage.next);
	}
	
	/// <summary>
	/// Records the step in analytics and PlayerPrefs before optionally removing the arrow, so the
	/// step persists even when no arrow exists.
	/// </summary>
	public void SetTutorialStep (int step, bool removeArrow) {
		Analytics.Event ("Tutorial Step Reached", new string[] { "step", step.ToString () });
		tutorialStep = step;
		PlayerPrefs.SetInt ("TutorialStep", tutorialStep);
		if (removeArrow && arrowInstance != null) {
			Destroy (arrowInstance);
		}
	}
	
	
}
