/// <summary>
/// The forage seasons. A new player starts in spring, the default.
/// </summary>
public enum Season {
	spring,
	summer,
	autumn,
	winter
}
