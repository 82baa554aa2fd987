/// <summary>
/// Base names of the character animations; the sprite animation assets are named after them.
/// </summary>
public enum ActionType
{
	Idle,
	Run,
	Action,
	Hurt,
	Death,
	Interact,
	InteractStart,
	InteractEnd1,
	InteractEnd2
}
