/*
 * A toggle whose hit area is a ring sector. Once the base test passes, the cursor is turned into
 * coordinates relative to the reference sector's centre, scaled by half its size. It is accepted
 * only when its distance and angle fall inside the sector's ranges. Without a ReferenceSector, a
 * rectangle test on the position is used.
 */
using UnityEngine;
using Cyrotor;

[ExecuteInEditMode]
public class AgeControlToggleRadial : AgeControlToggle
{
    public AgePrimitiveSector ReferenceSector;

    public override bool Contains(Vector2 localCursorPos)
    {
        if (base.Contains(localCursorPos))
        {
            if (ReferenceSector != null)
            {
                // x becomes relative to the sector's horizontal centre; y is flipped against
                // Height and offset by half the Width. Both axes are then divided by half the
                // size, so the unit circle spans the sector's box. Example with a 100 by 100
                // sector: local (75, 50) becomes (0.5, 0).
                localCursorPos.x -= AgeTransform.Position.x;
                localCursorPos.x -= ReferenceSector.AgeTransform.Width * 0.5f;
                localCursorPos.y -= AgeTransform.Position.y;
                localCursorPos.y = ReferenceSector.AgeTransform.Height - localCursorPos.y - ReferenceSector.AgeTransform.Width * 0.5f;
                localCursorPos.x /= ReferenceSector.AgeTransform.Width * 0.5f;
                localCursorPos.y /= ReferenceSector.AgeTransform.Height * 0.5f;

                float distance = Mathf.Sqrt(localCursorPos.x * localCursorPos.x + localCursorPos.y * localCursorPos.y);

                // Besides MinRadius and MaxRadius, any point outside the unit circle is rejected.
                if (distance >= ReferenceSector.MinRadius && distance <= ReferenceSector.MaxRadius && distance <= 1.0f)
                {
                    // Angles are measured clockwise from straight up: (0, 1) gives 0, (1, 0) gives
                    // 90, (0, -1) gives 180 and (-1, 0) gives 270 after the wrap below.
                    float angle = Mathf.Acos(localCursorPos.x / distance);
                    if (localCursorPos.y < 0) angle = -angle;
                    angle *= Mathf.Rad2Deg;
                    angle = 90 - angle;
                    // Wraps the angle into [0, 360), so the inclusive MinAngle to MaxAngle test
                    // works on that range.
                    angle = Mathf.Repeat(angle + 360, 360.0f);
                    if (angle >= ReferenceSector.MinAngle && angle <= ReferenceSector.MaxAngle)
                    {
                        return (true);
                    }
                    else
                    {
                        return (false);
                    }
                }
                else
                {
                    return (false);
                }
            }
            else
            {
                return (AgeTransform.Position.Contains(localCursorPos));
            }
        }
        else
        {
            return (false);
        }
    }
}
