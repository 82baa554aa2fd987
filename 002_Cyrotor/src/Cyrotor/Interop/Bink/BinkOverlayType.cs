/*
 * Four overlay placement modes. UpperLeft is 0, so an unassigned field holds it.
 */
namespace Cyrotor.Interop.Bink
{
    public enum BinkOverlayType
    {
        UpperLeft,
        Centered,
        FitToScreen,
        FitToScreenBounds
    }
}
