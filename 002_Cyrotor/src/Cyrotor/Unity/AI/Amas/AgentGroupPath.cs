/*
 * A path over the agent group tree that can also pick one named agent out of each group it
 * resolves to.
 */
#region using

using System.Collections.Generic;
using Cyrotor.Path;

#endregion

namespace Cyrotor.Unity.AI.Amas
{
    public class AgentGroupPath : Path<AgentGroup>
    {
        public AgentGroupPath(string path) : base(path)
        {
        }

        /// <summary>
        /// Collects the agent named agentReference from each group the path validates from start.
        /// Groups without that agent are skipped, and no match gives an empty array.
        /// </summary>
        public Agent[] GetValidatedAgent(AgentGroup start, StaticString agentReference)
        {
            var result = new List<Agent>();

            var groups = this.GetValidatedObjects(start);
            if (groups != null)
            {
                for (int groupIndex = 0; groupIndex < groups.Length; groupIndex++)
                {
                    AgentGroup group = groups[groupIndex];
                    Diagnostics.Assert(group != null);
                    Agent agent = group.GetAgent(agentReference);
                    if (agent == null)
                    {
                        continue;
                    }

                    result.Add(agent);
                }
            }

            return result.ToArray();
        }
    }
}
