/*
 * Holds a settable influence value of any type T.
 */
namespace Cyrotor.Unity.AI.Amas
{
    public interface IInfluence<T>
    {
        T InfluenceValue { get; set; }
    }
}
