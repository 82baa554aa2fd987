/*
 * Pairs an influence owner with its influence, both settable.
 */
namespace Cyrotor.Unity.AI.Amas
{
    public interface IInteraction<TInfluenceOwner, TInfluence>
    {
        TInfluenceOwner InfluenceOwner { get; set; }

        TInfluence Influence { get; set; }
    }
}
