/// <summary>
/// Plays the animation named after a character action.
/// </summary>
public partial class SpriteAnimationRuntime
{
    public void Play(ActionType actionType, bool loop = true, string nextAnimName = "", bool forceRestart = false, float speedMultiplier = 1.0f, AnimationEndHandler onAnimEnd = null)
    {
        this.Play(actionType.ToString(), loop, nextAnimName, forceRestart, speedMultiplier, onAnimEnd);
    }
}
