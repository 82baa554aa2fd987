/// <summary>
/// Easing of an AgeModifier between its start and end values.
/// </summary>
public enum AgeInterpolationMode
{
	LINEAR,
	SQUARE,
	SQUARE_ROOT,
	CURVE,
}
