/// <summary>
/// A word the player may be asked to find. correctAnswer is set while it is listed in text box number.
/// </summary>
public class SearchOption {
	
	public string name;
	public bool correctAnswer;
	public bool active;
	public int number;
	public string groupName;
	
	public SearchOption (string name, string groupName, bool active) {
		this.name = name;
		this.groupName = groupName;
		this.active = active;
	}
}
