using UnityEngine;

/// <summary>
/// A recipe page of the recipe book (Resources/Recipes/name); the notebook places and measures it.
/// </summary>
public class RecipeBar : MonoBehaviour {
}
