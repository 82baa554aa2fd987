/*
 * Chooses where modifiers are forwarded. Both is 0 and is the default.
 */
namespace Cyrotor.Path
{
    public enum ModifierForwardType
    {
        Both,
        ParentOnly,
        ChildrenOnly
    }
}
