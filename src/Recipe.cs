/// <summary>
/// A row of the recipe sheet: its name and the scrapbook ids of its six ingredient columns.
/// </summary>
public class Recipe {
	
	public string name;
	public string[] ingredients;
	
	public Recipe (string name, string[] ingredients) {
		this.name = name;
		this.ingredients = ingredients;
	}
}
