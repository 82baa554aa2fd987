/*
 * Values match signs: Up is 1, Down is -1 and Neutral is 0.
 */
namespace Cyrotor.Unity.AI.Amas
{
    public enum InfluenceTrendType
    {
        Neutral,
        Up = 1,
        Down = -1
    }
}
