/// <summary>
/// Plays the animation named after a character action.
/// </summary>
public partial class SpriteAnimationRuntime
{
    public void Play(ActionType actionType, bool loop = true, string nextAnimName = "", float speedMultiplier = 1.0f)
    {
        this.Play(actionType.ToString(), loop, nextAnimName, false, speedMultiplier);
    }
}
