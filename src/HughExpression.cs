/// <summary>
/// Hugh's face while he speaks; talking is the one he uses when none is given.
/// </summary>
public enum HughExpression {
	talking,
	happy,
	excited,
	welcoming,
	tea
}
