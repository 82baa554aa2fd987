/// <summary>
/// Two states for a crystal: plugged or unplugged.
/// </summary>
public enum CrystalState
{
    Plugged,
    Unplugged
}
