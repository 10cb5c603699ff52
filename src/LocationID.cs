/// <summary>
/// Index of each location in Main's location arrays and the map's buttons.
/// </summary>
public enum LocationID {
	kitchen = 0,
	garden = 1,
	orchard = 2,
	hedgerow = 3
}
