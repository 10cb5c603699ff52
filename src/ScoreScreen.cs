using UnityEngine;

/// <summary>
/// The score screen at a level's end. The level's tweens write its labels through the Set receivers.
/// Continue lets a waiting recipe popup show; otherwise it ends the level.
/// </summary>
public class ScoreScreen : MonoBehaviour {
	
	public HiddenObjectGame gameScript;
	public UISprite scrapbookSprite;
	public UILabel ingredientsLabel;
	public UILabel bonusLabel;
	public UILabel locationScoreLabel;
	public UILabel scoreLabel;
	public UILabel xpLabel;
	public ShareButton shareButton;
	
	public void SetScrapbookSprite (int location, string graphicName) {
		scrapbookSprite.spriteName = graphicName;
	}
	
	public void SetIngredientsFound (int found, int needed) {
		ingredientsLabel.text = "Found " + found + "/" + needed;
	}
	
	public void SetShareMessage (string message) {
		shareButton.shareText = message;
	}
	
	void SetHintAndTimeBonus (int bonus) {
		bonusLabel.text = "Bonus: " + bonus;
	}
	
	void SetLocationScore (int locationScore) {
		locationScoreLabel.text = "Items: " + locationScore;
	}
	
	void SetScore (int score) {
		scoreLabel.text = "Score: " + score;
	}
	
	void SetXP (int xp) {
		xpLabel.text = "XP: +" + xp;
	}
	
	public void Continue () {
		if (gameScript.waitingToShowRecipe) {
			gameScript.waitingToShowRecipe = false;
		}
		else {
			gameScript.EndLevel ();
		}
	}
}

public class ContinueButton : MonoBehaviour {
	
	public ScoreScreen scoreScreen;
	
	void OnClick () {
		scoreScreen.Continue ();
	}
}
