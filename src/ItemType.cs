/// <summary>
/// One row of the ingredient sheet. scrapbookID is the last column (12), which names the item in the
/// notebook's "FoundItem" keys and in the recipe sheet.
/// </summary>
public class ItemType {
	
	public string word;
	public string meshName;
	public float x;
	public float z;
	public float rotation;
	public string difficulty;
	public bool mirrorOnX;
	public string scrapbookGraphicName;
	public string groupName;
	public string scrapbookID;
	
	public ItemType (string word, string meshName, float x, float z, float rotation, string difficulty, bool mirrorOnX, string scrapbookGraphic, string groupName, string ingredientOfDish) {
		this.word = word;
		this.meshName = meshName;
		this.x = x;
		this.z = z;
		this.rotation = rotation;
		this.difficulty = difficulty;
		this.mirrorOnX = mirrorOnX;
		scrapbookGraphicName = scrapbookGraphic;
		this.groupName = groupName;
		scrapbookID = ingredientOfDish;
	}
}
