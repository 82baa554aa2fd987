/// <summary>
/// When a scroll view shows a scroll bar: only when the content overflows, or always.
/// </summary>
public enum AgeScrollbarDisplay
{
	AS_NEEDED,
	AS_NEEDED_OFFSCREEN,
}
