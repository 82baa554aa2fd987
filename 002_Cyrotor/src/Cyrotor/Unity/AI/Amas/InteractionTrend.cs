namespace Cyrotor.Unity.AI.Amas
{
    /// <summary>
    /// Pairs an influence owner with the influence it carries.
    /// </summary>
    public class InteractionTrend<TInfluenceOwner, TInfluence> : IInteraction<TInfluenceOwner, TInfluence>
    {
        public InteractionTrend(TInfluenceOwner influenceOwner, TInfluence influence)
        {
            this.InfluenceOwner = influenceOwner;
            this.Influence = influence;
        }

        public TInfluence Influence { get; set; }

        public TInfluenceOwner InfluenceOwner { get; set; }
    }
}
