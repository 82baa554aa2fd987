/*
 * Direction given to a delta manager. None is a value distinct from a null argument.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    public enum DeltaManagerDirection
    {
        Direct,
        Indirect,
        None
    }
}
