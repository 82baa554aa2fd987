/*
 * Records influence values by origin and returns the influence for a given origin.
 */
namespace Cyrotor.Unity.AI.Amas
{
    public interface IInfluenceModule<TInfluenceOwner, TInfluenceValue>
    {
        void Add(TInfluenceOwner influenceOrigin, TInfluenceValue influenceValue);

        TInfluenceValue GetInfluence(TInfluenceOwner influenceOrigin);
    }
}
