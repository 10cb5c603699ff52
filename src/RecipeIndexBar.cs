using UnityEngine;

/// <summary>
/// A line of the recipe book's contents. Its tap scrolls the book to the recipe's page; a recipe not yet
/// earned has lost its button and does not scroll.
/// </summary>
public class RecipeIndexBar : MonoBehaviour {
	
	public UILabel titleLabel;
	public Scrapbook scrapbook;
	public GameObject button;
	public float scrollDistance;
	
	void OnClick () {
		if (button != null) {
			SFX.instance.Click ();
			scrapbook.Scroll (scrollDistance);
		}
	}
}
