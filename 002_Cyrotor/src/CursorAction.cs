/// <summary>
/// What happened to the cursor targets of a cursor event.
/// </summary>
public enum CursorAction
{
    Click,
    Down,
    Drag,
    Enter,
    Exit,
    Up,
    HighlightChanged,
    SelectionChanged,
}
