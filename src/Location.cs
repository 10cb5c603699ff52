/// <summary>
/// A forage location's points against the quota. Each test locks the location when it holds.
/// </summary>
public class Location {
	
	public string name;
	public int unlockLevel;
	public float quota;
	public float foragePoints;
	public bool locked;
	
	public Location (string name, int unlockLevel, float quota, float points) {
		this.name = name;
		this.unlockLevel = unlockLevel;
		this.quota = quota;
		foragePoints = points;
	}
	
	public bool IsBelowLevel (int level) {
		bool below = level < unlockLevel;
		if (below) {
			locked = true;
		}
		return below;
	}
	
	// Strictly above: a location at exactly the quota is still open.
	public bool IsAboveQuota () {
		bool above = foragePoints > quota;
		if (above) {
			locked = true;
		}
		return above;
	}
}
