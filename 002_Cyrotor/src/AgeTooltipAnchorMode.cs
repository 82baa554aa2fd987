/// <summary>
/// Where a tooltip is placed around its anchor: the side first, then the alignment along that side
/// (FREE follows the cursor).
/// </summary>
public enum AgeTooltipAnchorMode
{
	FREE,
	TOP_FREE,
	TOP_LEFT,
	TOP_CENTER,
	TOP_RIGHT,
	BOTTOM_FREE,
	BOTTOM_LEFT,
	BOTTOM_CENTER,
	BOTTOM_RIGHT,
	LEFT_FREE,
	LEFT_TOP,
	LEFT_CENTER,
	LEFT_BOTTOM,
	RIGHT_FREE,
	RIGHT_TOP,
	RIGHT_CENTER,
	RIGHT_BOTTOM,
}
