using UnityEngine;

/// <summary>
/// The magnifying glass that a long press brings up over the level.
/// </summary>
public class MagnifyingGlass : MonoBehaviour {
	
	public HiddenObjectGame gameScript;
}
