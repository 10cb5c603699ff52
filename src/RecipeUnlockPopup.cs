using UnityEngine;

/// <summary>
/// Shown when the level completed a recipe; the level's next tap ends it.
/// </summary>
public class RecipeUnlockPopup : MonoBehaviour {
	
	public UILabel label;
	
	public void SetRecipe (Recipe recipe) {
		label.text = "Recipe unlocked:\n" + recipe.name;
	}
}
