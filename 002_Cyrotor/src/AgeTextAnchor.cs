/// <summary>
/// Alignment of a label's text in its rectangle; the Ascend rows centre on the font's ascender.
/// </summary>
public enum AgeTextAnchor
{
	UpperLeft,
	UpperCenter,
	UpperRight,
	MiddleLeft,
	MiddleCenter,
	MiddleRight,
	LowerLeft,
	LowerCenter,
	LowerRight,
	AscendMiddleLeft,
	AscendMiddleCenter,
	AscendMiddleRight,
}
