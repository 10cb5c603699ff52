/// <summary>
/// The store products that Main.AlreadyPurchased can report as owned.
/// </summary>
public enum ProductType {
	ENERGY_BOOSTER,
	HINT_BOOSTER,
	LOCATION_UNLOCK
}
