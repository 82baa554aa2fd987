#region using

using System.Collections.Generic;

#endregion

namespace Cyrotor.Unity.AI.Amas
{
    /// <summary>
    /// The influences an agent sends, one per owner, matched by the owner's Equals.
    /// </summary>
    public class InfluenceModule<TInfluenceOwner, TInfluence> : IInfluenceModule<TInfluenceOwner, TInfluence>
    {
        public InfluenceModule()
        {
            this.InfluenceList = new List<InteractionTrend<TInfluenceOwner, TInfluence>>();
        }

        public List<InteractionTrend<TInfluenceOwner, TInfluence>> InfluenceList { get; private set; }

        public void Add(TInfluenceOwner influenceOrigin, TInfluence influenceValue)
        {
            this.InfluenceList.Add(new InteractionTrend<TInfluenceOwner, TInfluence>(influenceOrigin, influenceValue));
        }

        /// <summary>
        /// The default value when the owner has no influence here.
        /// </summary>
        public TInfluence GetInfluence(TInfluenceOwner influenceOrigin)
        {
            var interaction = this.InfluenceList.Find(match => Equals(match.InfluenceOwner, influenceOrigin));
            return interaction != null ? interaction.Influence : default(TInfluence);
        }
    }
}
