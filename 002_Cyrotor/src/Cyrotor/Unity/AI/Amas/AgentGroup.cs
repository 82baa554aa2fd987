/*
 * Builds and drives a tree of agent groups, each owning the agents listed by its definition plus a
 * list of child groups. Initialize creates agents by reflection from their type names, and Load
 * then links each received influence to the origin agent named in the groups its path resolves to.
 * Reset re-seeds every agent, and RunOnce runs enabled agents before recursing into the children.
 * Initialize and Load recurse by yielding each child's enumerator, so whoever drives them must
 * step into the yielded enumerators. Influence linking passes state to a static path callback
 * through static fields.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Path;
using Cyrotor.Unity.Framework;

#endregion

namespace Cyrotor.Unity.AI.Amas
{
    public class AgentGroup : IPathCompliant<AgentGroup>
    {
        /// <summary>
        /// Hold the destination agent and the definition of the traversal in progress for
        /// PathNavigator_Found to read, so only one Load traversal may run at a time.
        /// </summary>
        private static Agent currentDestinationAgent;

        private static InfluenceDefinition currentInfluenceDefinition;

        /// <summary>
        /// One navigator is shared by all groups, created once with PathNavigator_Found as its
        /// callback.
        /// </summary>
        private static PathNavigator<AgentGroup> pathNavigator;

        private readonly AgentGroupDefinition agentGroupDefinition;

        private readonly List<Agent> agents = new List<Agent>();

        /// <summary>
        /// Set only after Initialize has been iterated to its end; Reset refuses to run before
        /// that.
        /// </summary>
        private bool initialized;

        static AgentGroup()
        {
            AgentGroup.pathNavigator = new PathNavigator<AgentGroup>(AgentGroup.PathNavigator_Found, true);
        }

        protected AgentGroup(AgentGroupDefinition agentGroupDefinition, AgentGroup parent, object context)
        {
            if (agentGroupDefinition == null)
            {
                throw new ArgumentNullException("agentGroupDefinition");
            }

            this.initialized = false;
            this.agentGroupDefinition = agentGroupDefinition;
            this.Children = new List<AgentGroup>();
            this.Parent = parent;
            this.ContextObject = context;

            // The group's tags start with its definition name, and Path is built from them.
            this.Tags = new Tags();
            this.Tags.AddTag(this.agentGroupDefinition.Name);
        }

        public List<AgentGroup> Children { get; private set; }

        public object ContextObject { get; private set; }

        public bool IsRoot
        {
            get { return this.Parent == null; }
        }

        public ModifierForwardType ModifierForward
        {
            get { return ModifierForwardType.Both; }
        }

        public StaticString Name
        {
            get
            {
                if (this.agentGroupDefinition == null)
                {
                    return StaticString.Empty;
                }

                return this.agentGroupDefinition.Name;
            }
        }

        public AgentGroup Parent { get; private set; }

        /// <summary>
        /// Joins each level's Tags text with '/', root first.
        /// </summary>
        public string Path
        {
            get
            {
                var tags = this.Tags != null ? this.Tags.ToString() : string.Empty;
                if (this.Parent == null)
                {
                    return tags;
                }

                return string.Format("{0}/{1}", this.Parent.Path, tags);
            }
        }

        public Tags Tags { get; private set; }

        public void AddChild(AgentGroupDefinition childDefinition, object context)
        {
            Diagnostics.Assert(this.Children != null);
            this.Children.Add(new AgentGroup(childDefinition, this, context));
        }

        /// <summary>
        /// Returns the first agent with that name, or null when none matches.
        /// </summary>
        public Agent GetAgent(StaticString agentName)
        {
            Diagnostics.Assert(this.agents != null);
            return this.agents.Find(agent => agent.Name == agentName);
        }

        /// <summary>
        /// Creates the agents only on the first call; later calls still revisit the children.
        /// </summary>
        public IEnumerator Initialize()
        {
            if (this.initialized == false)
            {
                Diagnostics.Assert(this.agentGroupDefinition != null);
                if (this.agentGroupDefinition.Agents != null)
                {
                    for (int index = 0; index < this.agentGroupDefinition.Agents.Length; index++)
                    {
                        AgentDefinition agentDefinition = this.agentGroupDefinition.Agents[index];
                        Diagnostics.Assert(
                            agentDefinition != null, "Can't found agent definition in database (agent group {0} agent number {1}).", this.agentGroupDefinition.Name, index);

                        // Agents without a type name are logged and skipped, as are unknown types
                        // and types that do not derive from Agent. The remaining agents keep their
                        // definition order.
                        if (string.IsNullOrEmpty(agentDefinition.AssemblyQualifiedName))
                        {
                            Diagnostics.LogError("Assembly qualified name is null for agent {0}.", agentDefinition.Name);
                            continue;
                        }

                        Agent newAgent = null;
                        try
                        {
                            var assemblyQualifiedType = Type.GetType(agentDefinition.AssemblyQualifiedName);

                            if (assemblyQualifiedType == null)
                            {
                                Diagnostics.LogError("Can't instantiate type {0}.", agentDefinition.AssemblyQualifiedName);
                                continue;
                            }

                            newAgent = Activator.CreateInstance(assemblyQualifiedType) as Agent;
                            if (newAgent == null)
                            {
                                Diagnostics.LogError("Can't instantiate type {0}.", agentDefinition.AssemblyQualifiedName);
                                continue;
                            }

                            // Exceptions from type loading, construction or Initialize are logged
                            // with the agent's name and rethrown, which ends this enumerator.
                            newAgent.Initialize(agentDefinition, this);
                        }
                        catch (Exception ex)
                        {
                            Diagnostics.LogError("Instantiate type {0} (for agent {3}) throw exception {1}.\n{2}", agentDefinition.AssemblyQualifiedName, ex.Message, ex.StackTrace, agentDefinition.Name);
                            throw;
                        }

                        Diagnostics.Assert(this.agents != null);
                        this.agents.Add(newAgent);
                    }
                }
            }

            for (int childIndex = 0; childIndex < this.Children.Count; childIndex++)
            {
                var agentGroup = this.Children[childIndex];
                // The child's enumerator is handed to the caller rather than iterated here.
                yield return agentGroup.Initialize();
            }

            // Reached only once all yields have been consumed.
            this.initialized = true;
        }

        /// <summary>
        /// For each agent's received influences, navigates the influence path starting from this
        /// group and lets PathNavigator_Found link the origin agent; children are visited the same
        /// way as in Initialize.
        /// </summary>
        public IEnumerator Load()
        {
            for (int agentIndex = 0; agentIndex < this.agents.Count; agentIndex++)
            {
                var agent = this.agents[agentIndex];
                // InfluencesReceived is a struct and so never null; only its array needs checking.
                var influenceDefinitions = agent.AgentDefinition.InfluencesReceived.InfluenceDefinitions;
                if (influenceDefinitions == null)
                {
                    continue;
                }

                currentDestinationAgent = agent;
                for (int influenceIndex = 0; influenceIndex < influenceDefinitions.Length; influenceIndex++)
                {
                    var influenceDefinition = influenceDefinitions[influenceIndex];
                    Diagnostics.Assert(influenceDefinition != null);
                    // A missing path is treated as an empty path.
                    var agentGroupPath = influenceDefinition.Path ?? string.Empty;
                    currentInfluenceDefinition = influenceDefinition;
                    var path = new Path<AgentGroup>(agentGroupPath);
                    Diagnostics.Assert(AgentGroup.pathNavigator != null);
                    AgentGroup.pathNavigator.Traverse(this, path, 0);
                }
            }

            for (int childIndex = 0; childIndex < this.Children.Count; childIndex++)
            {
                var agentGroup = this.Children[childIndex];
                yield return agentGroup.Load();
            }
        }

        /// <summary>
        /// Drops every child whose ContextObject is the same reference as context.
        /// </summary>
        public void RemoveChild(object context)
        {
            Diagnostics.Assert(this.Children != null);
            this.Children.RemoveAll(group => group.ContextObject == context);
        }

        /// <summary>
        /// Resets the agents in list order, then the children depth-first; only warns when
        /// Initialize has not completed.
        /// </summary>
        public virtual void Reset()
        {
            if (this.initialized == false)
            {
                Diagnostics.LogWarning("Can't reset the agent group {0} because it is not initialized.", this.Name);
                return;
            }

            Diagnostics.Assert(this.agents != null);
            for (int agentIndex = 0; agentIndex < this.agents.Count; agentIndex++)
            {
                Agent agent = this.agents[agentIndex];
                Diagnostics.Assert(agent != null);
                agent.Reset();
            }

            Diagnostics.Assert(this.Children != null);
            for (int childIndex = 0; childIndex < this.Children.Count; childIndex++)
            {
                var agentGroup = this.Children[childIndex];
                Diagnostics.Assert(agentGroup != null);
                agentGroup.Reset();
            }
        }

        /// <summary>
        /// Makes one pass over the tree: this group's enabled agents in list order, then each
        /// child's pass. Influences raised by earlier agents therefore reach later agents within
        /// the same pass.
        /// </summary>
        protected void RunOnce()
        {
            Diagnostics.Assert(this.agents != null);
            for (int agentIndex = 0; agentIndex < this.agents.Count; agentIndex++)
            {
                Agent agent = this.agents[agentIndex];
                Diagnostics.Assert(agent != null);
                if (!agent.Enable)
                {
                    continue;
                }

                agent.Run();
            }

            Diagnostics.Assert(this.Children != null);
            for (int childIndex = 0; childIndex < this.Children.Count; childIndex++)
            {
                var agentGroup = this.Children[childIndex];
                Diagnostics.Assert(agentGroup != null);
                agentGroup.RunOnce();
            }
        }

        /// <summary>
        /// Called for each group the path matches. It finds the origin agent by definition name and
        /// adds the influence to the current destination unless one from that origin already
        /// exists. It always returns Continue, so every matched group is handled and a missing
        /// origin only logs an error.
        /// </summary>
        private static PathNavigator<AgentGroup>.Result PathNavigator_Found(AgentGroup agentGroupFound)
        {
            Diagnostics.Assert(AgentGroup.currentInfluenceDefinition != null);
            Diagnostics.Assert(AgentGroup.currentDestinationAgent != null);
            Diagnostics.Assert(agentGroupFound != null && agentGroupFound.agents != null);
            var originAgent =
                agentGroupFound.agents.Find(agent => agent.AgentDefinition.Name == AgentGroup.currentInfluenceDefinition.OriginAgentReference);

            if (originAgent == null)
            {
                Diagnostics.LogError(
                    "Agent {0} not found in agent group {1}.",
                    AgentGroup.currentInfluenceDefinition.OriginAgentReference,
                    agentGroupFound.agentGroupDefinition.Name);

                return PathNavigator<AgentGroup>.Result.Continue;
            }

            // Check if the influence already exists
            if (AgentGroup.currentDestinationAgent.InfluenceExist(originAgent))
            {
                return PathNavigator<AgentGroup>.Result.Continue;
            }

            AgentGroup.currentDestinationAgent.AddInfluence(originAgent, AgentGroup.currentInfluenceDefinition);

            return PathNavigator<AgentGroup>.Result.Continue;
        }
    }
}
