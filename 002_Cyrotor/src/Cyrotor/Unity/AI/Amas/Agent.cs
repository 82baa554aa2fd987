/*
 * Models one agent of an adaptive multi-agent system. The agent keeps a float value in [ValueMin,
 * ValueMax], rates it against a constraint curve on each Run, corrects it through an adaptive
 * value tracker and reports back to linked agents. Run computes the value, adds the agent's own
 * criticity to CriticityList, keeps the strongest entry as CriticityMax, steers the tracker from
 * its trend, then refreshes every stored influence. Each refresh raises InfluenceRefreshed, whose
 * handlers AddInfluence subscribed; the agent named as owner appends the influence to its own
 * CriticityList for its next selection. Initialize must precede Reset, and Reset must precede Run.
 */
#region using

using System;
using System.Collections.Generic;
using Cyrotor.Unity.AI.Amas.AVT;
using Cyrotor.Unity.Framework;
using UnityEngine;
using AnimationCurve = Cyrotor.Unity.Framework.AnimationCurve;

#endregion

namespace Cyrotor.Unity.AI.Amas
{
    /// <summary>
    /// Two agents are equal when they share the same ContextObject reference and the same Path, so
    /// agents are compared by their place in the group tree rather than by instance; hashing
    /// combines the same two parts.
    /// </summary>
    public class Agent : IEquatable<Agent>
    {
        /// <summary>
        /// Sender is the agent raising the refresh and owner is the agent the influence is
        /// addressed to; every subscriber receives every refresh and must filter on owner.
        /// </summary>
        public delegate void InfluenceRefreshedEventHandler(object sender, Agent owner, InfluenceTrend<InfluenceTrendType, float> influence);

        /// <summary>
        /// Stays null when the definition sets DisableAdjustValueTracker, and then Run leaves Value
        /// exactly as ComputeValue produced it.
        /// </summary>
        private IAdaptativeValueTracker adaptativeValueTracker;

        /// <summary>
        /// Holds one entry per agent passed to AddInfluence, each carrying the trend and strength
        /// that ComputeInfluenceFeedback rewrites on every Run.
        /// </summary>
        private readonly InfluenceModule<Agent, InfluenceTrend<InfluenceTrendType, float>> influenceModule = new InfluenceModule<Agent, InfluenceTrend<InfluenceTrendType, float>>();

        /// <summary>
        /// Leaves the agent unusable until Initialize: CriticityList and ConstraintCurve are null,
        /// and Reset and Run assert against that.
        /// </summary>
        protected Agent()
        {
            this.CriticityList = null;
            this.Enable = true;
            this.CriticityMax = null;
            this.ConstraintCurve = null;
        }

        public event InfluenceRefreshedEventHandler InfluenceRefreshed;

        public AgentDefinition AgentDefinition { get; private set; }

        public AnimationCurve ConstraintCurve { get; private set; }

        /// <summary>
        /// Filled by this agent's own criticity and by influences pushed in from other agents'
        /// refreshes; it is emptied after each selection and on Reset.
        /// </summary>
        public List<InteractionTrend<Agent, InfluenceTrend<InfluenceTrendType, float>>> CriticityList { get; private set; }

        /// <summary>
        /// Stays null until the first Run after Reset; while it is null, the tracker adjustment and
        /// the influence feedback are skipped.
        /// </summary>
        public InteractionTrend<Agent, InfluenceTrend<InfluenceTrendType, float>> CriticityMax { get; private set; }

        public bool Enable { get; protected set; }

        public List<InteractionTrend<Agent, InfluenceTrend<InfluenceTrendType, float>>> InfluenceList
        {
            get
            {
                return this.influenceModule.InfluenceList;
            }
        }

        /// <summary>
        /// Falls back to the empty name when no definition is set, which is the case before
        /// Initialize.
        /// </summary>
        public StaticString Name
        {
            get
            {
                if (this.AgentDefinition == null || this.AgentDefinition.Name == null)
                {
                    return StaticString.Empty;
                }

                return this.AgentDefinition.Name;
            }
        }

        public AgentGroup ParentGroup { get; private set; }

        /// <summary>
        /// Built from the group path plus the agent name, e.g. group path "A/B" and name "C" give
        /// "A/B/C"; Equals and GetHashCode rely on it.
        /// </summary>
        public string Path
        {
            get
            {
                if (this.ParentGroup == null)
                {
                    return this.Name;
                }

                return string.Format("{0}/{1}", this.ParentGroup.Path, this.Name);
            }
        }

        public float Value { get; protected set; }

        /// <summary>
        /// Holds NaN from Initialize and Reset until Run copies the final adjusted Value into it.
        /// </summary>
        public float ValueFinal { get; private set; }

        public float ValueInit { get; protected set; }

        public float ValueMax { get; private set; }

        public float ValueMin { get; private set; }

        public object ContextObject
        {
            get
            {
                if (this.ParentGroup == null)
                {
                    return null;
                }
                return this.ParentGroup.ContextObject;
            }
        }

        /// <summary>
        /// Registers agentOwner as a linked agent: the stored influence carries the opposite
        /// direction of the definition's value, and agentOwner's handler is subscribed to this
        /// agent's refreshes. A second call for the same owner subscribes the handler again;
        /// AgentGroup checks InfluenceExist before calling.
        /// </summary>
        public void AddInfluence(Agent agentOwner, InfluenceDefinition influenceDescription)
        {
            Diagnostics.Assert(agentOwner != null);
            Diagnostics.Assert(influenceDescription != null);

            // A value whose magnitude is below float.Epsilon counts as zero and is dropped with a
            // warning, so nothing is stored or subscribed.
            if (System.Math.Abs(influenceDescription.Value) < float.Epsilon)
            {
                Diagnostics.LogWarning("Influence with a nul value not created.");
                return;
            }

            // Exemple: une critiquité qui pousse à la hausse (+10) sera une influence qui tire vers la baisse(-10)
            var invertInfluenceTrend = influenceDescription.Value > 0 ? InfluenceTrendType.Down : InfluenceTrendType.Up;
            // Only the magnitude is kept and the sign moves into the trend, e.g. a definition
            // value of 10 gives trend Down with strength 10, and -4 gives Up with strength 4.
            var influenceValue = System.Math.Abs(influenceDescription.Value);
            var influence = new InfluenceTrend<InfluenceTrendType, float>(invertInfluenceTrend, 0, influenceValue);

            Diagnostics.Assert(this.influenceModule != null);
            this.influenceModule.Add(agentOwner, influence);
            this.InfluenceRefreshed += agentOwner.OnInfluenceRefreshed;
        }

        /// <summary>
        /// A null argument never matches; otherwise the comparison matches the object overload.
        /// </summary>
        public bool Equals(Agent otherAgent)
        {
            if (otherAgent == null)
            {
                return false;
            }

            return this.ContextObject == otherAgent.ContextObject && this.Path == otherAgent.Path;
        }

        public override bool Equals(object obj)
        {
            // Unlike the typed overload, this one also requires the exact same runtime type.
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            var other = (Agent)obj;
            return this.ContextObject == other.ContextObject && this.Path == other.Path;
        }

        public override int GetHashCode()
        {
            // Uses 0 for a null context or path and XORs the two parts, so agents that Equals
            // treats as equal hash alike.
            int a = this.ContextObject != null ? this.ContextObject.GetHashCode() : 0;
            int b = this.Path != null ? this.Path.GetHashCode() : 0;
            return a ^ b;
        }

        /// <summary>
        /// Walks the reference group up one parent per call, prefixing "./" at each step, until it
        /// reaches this agent's parent group or runs past the root. Both stopping cases return the
        /// full Path, e.g. a reference one level below the parent yields "./" followed by Path.
        /// </summary>
        public string GetRelativePath(AgentGroup referenceGroup)
        {
            if (referenceGroup == null || this.ParentGroup == referenceGroup)
            {
                return this.Path;
            }

            return string.Format("./{0}", this.GetRelativePath(referenceGroup.Parent));
        }

        /// <summary>
        /// Returns "this" for an equal agent and the bare Name for a sibling in the same group.
        /// Otherwise it returns Path, prefixed with "./" when the parent is the root, because the
        /// inner call starts at the parent group itself and returns Path at once.
        /// </summary>
        public string GetRelativePath(Agent referenceAgent)
        {
            if (referenceAgent == null)
            {
                throw new ArgumentNullException("referenceAgent");
            }

            if (this.Equals(referenceAgent))
            {
                return "this";
            }

            if (this.ParentGroup == referenceAgent.ParentGroup)
            {
                return this.Name;
            }

            Diagnostics.Assert(this.ParentGroup != null);
            return string.Format("{0}{1}", this.ParentGroup.IsRoot ? "./" : string.Empty, this.GetRelativePath(this.ParentGroup));
        }

        /// <summary>
        /// Scans the stored influences one by one and matches owners with Equals (context and
        /// path), not by instance.
        /// </summary>
        public bool InfluenceExist(Agent source)
        {
            Diagnostics.Assert(this.influenceModule != null && this.influenceModule.InfluenceList != null);
            foreach (var influence in this.influenceModule.InfluenceList)
            {
                Diagnostics.Assert(influence != null && influence.InfluenceOwner != null);
                if (influence.InfluenceOwner.Equals(source))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks the arguments, takes the range from the definition, resolves the constraint curve
        /// and builds the tracker; the three values stay NaN until Reset computes them.
        /// </summary>
        public virtual void Initialize(AgentDefinition agentDefinition, AgentGroup parentGroup)
        {
            if (agentDefinition == null)
            {
                throw new ArgumentNullException("agentDefinition");
            }

            if (parentGroup == null)
            {
                throw new ArgumentNullException("parentGroup");
            }

            this.CriticityList = new List<InteractionTrend<Agent, InfluenceTrend<InfluenceTrendType, float>>>();

            this.ValueInit = float.NaN;
            this.Value = float.NaN;
            this.ValueFinal = float.NaN;
            this.AgentDefinition = agentDefinition;
            this.ParentGroup = parentGroup;

            this.ValueMin = agentDefinition.ValueMin;
            this.ValueMax = agentDefinition.ValueMax;

            Diagnostics.Assert(!float.IsInfinity(this.ValueMin), "Minimum value ({0}) is an infinity value for agent {1}.", this.ValueMin, this.Path);

            Diagnostics.Assert(!float.IsNaN(this.ValueMin), "Minimum value is not a number for agent {1}.", this.Path);

            Diagnostics.Assert(!float.IsInfinity(this.ValueMax), "Maximum value ({0}) is an infinity value for agent {1}.", this.ValueMax, this.Path);
            Diagnostics.Assert(!float.IsNaN(this.ValueMax), "Maximum value is not a number for agent {1}.", this.Path);
            
            // ComputeMyCriticity divides by ValueMax - ValueMin, so it depends on this range being
            // strictly positive.
            Diagnostics.Assert(this.ValueMax > this.ValueMin, "Maximum value ({0}) must be greater than minimum value {1} for agent {2}.", this.ValueMax, this.ValueMin, this.Path);
            
            AnimationCurve animationCurve = null;
            // A missing reference, a missing database or a failed lookup all leave animationCurve
            // null and end in the flat fallback below.
            if (!StaticString.IsNullOrEmpty(agentDefinition.AnimationCurveReference))
            {
                var animationCurveDatabase = Databases.GetDatabase<AnimationCurve>(false);
                if (animationCurveDatabase != null)
                {
                    if (!animationCurveDatabase.TryGetValue(agentDefinition.AnimationCurveReference, out animationCurve))
                    {
                        Diagnostics.LogError("Can't retrieve the animation curve {0} in database.", agentDefinition.AnimationCurveReference);
                    }
                }
                else
                {
                    Diagnostics.LogError("Can't retrieve animation curve database.");
                }
            }

            if (animationCurve == null)
            {
                Diagnostics.LogWarning("Agent {0} has no curve defined. A default flat curve will be setted.", this.Path);
                // Both keys sit at 0, making a flat curve, so the agent's own criticity comes out
                // as 0 with a Neutral trend.
                animationCurve = new AnimationCurve(
                                         "DefaultFlatCurve",
                                         new[]
                                             {
                                                 new Keyframe(0f, 0f), new Keyframe(1f, 0f)
                                             });
            }

            this.ConstraintCurve = animationCurve;
            // Needs AgentDefinition already set, since CreateAdaptativeValueTracker reads its
            // DisableAdjustValueTracker flag.
            this.CreateAdaptativeValueTracker(this.ValueMin, this.ValueMax);
        }

        /// <summary>
        /// Clears the previous selection and criticities, recomputes ValueInit and starts Value
        /// from it clamped to the range, then re-enables the agent. E.g. ValueInit 120 in [0, 100]
        /// logs a warning and gives Value 100, while the tracker is seeded with ValueInit itself.
        /// </summary>
        public virtual void Reset()
        {
            this.ValueFinal = float.NaN;
            this.CriticityMax = null;
            Diagnostics.Assert(this.CriticityList != null);

            this.CriticityList.Clear();
            this.ComputeInitValue();

            if (this.ValueInit < this.ValueMin || this.ValueInit > this.ValueMax)
            {
                Diagnostics.LogWarning("The computed init value is out of range {0} not in [{1},{2}].", this.ValueInit, this.ValueMin, this.ValueMax);
            }

            this.Value = Mathf.Clamp(this.ValueInit, this.ValueMin, this.ValueMax);

            if (this.adaptativeValueTracker != null)
            {
                Diagnostics.Assert(this.adaptativeValueTracker.AdvancedAdaptativeValueTracker != null);
                this.adaptativeValueTracker.AdvancedAdaptativeValueTracker.Value = this.ValueInit;
            }

            this.Enable = true;
        }

        /// <summary>
        /// Order matters here. The own criticity must be in the list before selection, selection
        /// must precede the tracker step and the feedback that read CriticityMax, and ValueFinal
        /// captures the adjusted value.
        /// </summary>
        public void Run()
        {
            this.ComputeValue();
            this.ComputeMyCriticity();
            this.SelectCriticityMax();
            this.AdjustValueWithAdaptativeValueTracker();
            this.ComputeInfluenceFeedback();

            this.ValueFinal = this.Value;
        }

        /// <summary>
        /// Override to supply the starting value; the base starts every agent at 0.
        /// </summary>
        protected virtual void ComputeInitValue()
        {
            this.ValueInit = 0f;
        }

        /// <summary>
        /// Override to recompute Value before its criticity is measured; the base leaves Value
        /// unchanged.
        /// </summary>
        protected virtual void ComputeValue()
        {
        }

        /// <summary>
        /// For each stored influence, derives a trend and a strength from the current CriticityMax
        /// and pushes them to that influence's owner through RefreshInfluence.
        /// </summary>
        private void ComputeInfluenceFeedback()
        {
            if (this.CriticityMax == null)
            {
                return;
            }

            Diagnostics.Assert(this.influenceModule != null);
            for (int index = 0; index < this.influenceModule.InfluenceList.Count; index++)
            {
                var influence = this.influenceModule.InfluenceList[index];
                Diagnostics.Assert(influence != null);
                var influenceOwner = influence.InfluenceOwner;
                var influenceValue = influence.Influence;

                var newTrendInfluence = new InfluenceTrendType();
                // A Down criticity flips the influence's TrendInit (Down to Up, Up to Down, while
                // any other value keeps the enum's default). Any other criticity trend passes
                // TrendInit through unchanged.
                if (this.CriticityMax.Influence.Trend == InfluenceTrendType.Down)
                {
                    if (influenceValue.TrendInit == InfluenceTrendType.Down)
                    {
                        newTrendInfluence = InfluenceTrendType.Up;
                    }

                    if (influenceValue.TrendInit == InfluenceTrendType.Up)
                    {
                        newTrendInfluence = InfluenceTrendType.Down;
                    }
                }
                else
                {
                    newTrendInfluence = influenceValue.TrendInit;
                }

                // Strength scales the criticity by the influence's initial magnitude as a
                // percentage, then clamps it to [0, 1]. E.g. criticity 0.5 with InfluenceValueInit
                // 10 gives 0.05, and criticity 1 with 150 gives 1.5, clamped to 1.
                var range = this.CriticityMax.Influence.InfluenceValue * Mathf.Abs(influenceValue.InfluenceValueInit) / 100;
                range = Mathf.Max(0f, Mathf.Min(1f, range));
                this.RefreshInfluence(influenceOwner, newTrendInfluence, range);
            }
        }

        /// <summary>
        /// Measures how critical the current value is by evaluating ConstraintCurve at the value
        /// mapped into [0, 1], and derives the trend from the curve's slope at that point.
        /// </summary>
        private void ComputeMyCriticity()
        {
            // Clamping first keeps the curve input within [0, 1], e.g. Value 25 in [0, 100]
            // becomes 0.25 and Value -5 becomes 0.
            var normalizedValue = Mathf.Clamp(this.Value, this.ValueMin, this.ValueMax);

            var valueDiff = this.ValueMax - this.ValueMin;

            // Normaliser valeur entre 0 et 1
            normalizedValue = (normalizedValue - this.ValueMin) / valueDiff;
            
            Diagnostics.Assert(this.ConstraintCurve != null);

            var influenceValue = this.ConstraintCurve.Evaluate(normalizedValue);

            var constraintCurveAVGb = this.ConstraintCurve.Evaluate(normalizedValue - 0.001f);
            var constraintCurveAVGd = this.ConstraintCurve.Evaluate(normalizedValue + 0.001f);

            //
            // Calcul de la tendance de la critiquité par rapport à la derivée de la courbe (polynome d'ordre 1)
            // Dérivée gauche et droite
            //
            var diffGaucheAvecPointCourant = constraintCurveAVGb - influenceValue;
            // These are one-sided slopes from points 0.001 to the left and right; dividing the
            // left difference by -0.001 gives the usual sign of a left slope.
            var diffDroiteAvecPointCourant = constraintCurveAVGd - influenceValue;
            var derivageGauche = diffGaucheAvecPointCourant / -0.001f;
            var derivageDroit = diffDroiteAvecPointCourant / +0.001f;

            var assemblyTrend = InfluenceTrendType.Neutral;
            // Opposite slopes mean a peak or trough, which counts as Neutral. A curve rising
            // through the point gives Down, a falling one gives Up, and flat on both sides stays
            // Neutral. E.g. the curve y = x at 0.25 has both slopes equal to 1, giving Down with
            // criticity 0.25.
            if (derivageGauche * derivageDroit < 0)
            {
                assemblyTrend = InfluenceTrendType.Neutral; // symetric
            }
            else if (derivageGauche > 0 &&  derivageDroit >= 0 || derivageGauche >= 0 && derivageDroit > 0)
            {
                assemblyTrend = InfluenceTrendType.Down;
            }
            else if (derivageGauche < 0 &&  derivageDroit <= 0 || derivageGauche <= 0 && derivageDroit < 0)
            {
                assemblyTrend = InfluenceTrendType.Up;
            }

            // Criticities are compared in SelectCriticityMax and scale the feedback strength, so
            // they are kept in [0, 1]; the slope test above uses the unclamped value.
            influenceValue = Mathf.Clamp01(influenceValue);

            var influenceTrend = new InfluenceTrend<InfluenceTrendType, float>(assemblyTrend, influenceValue);

            Diagnostics.Assert(this.CriticityList != null);
            this.CriticityList.Add(new InteractionTrend<Agent, InfluenceTrend<InfluenceTrendType, float>>(this, influenceTrend));
        }

        /// <summary>
        /// Loads the clamped current value into the tracker, asks it to move down, up or hold
        /// according to CriticityMax's trend, then reads the tracker's value back into Value.
        /// </summary>
        private void AdjustValueWithAdaptativeValueTracker()
        {
            if (this.CriticityMax == null)
            {
                return;
            }

            if (this.adaptativeValueTracker == null)
            {
                return;
            }

            Diagnostics.Assert(this.adaptativeValueTracker.AdvancedAdaptativeValueTracker != null);
            this.adaptativeValueTracker.AdvancedAdaptativeValueTracker.Value = Mathf.Clamp(this.Value, this.ValueMin, this.ValueMax);
            Diagnostics.Assert(this.CriticityMax.Influence != null);

            if (this.CriticityMax.Influence.Trend == InfluenceTrendType.Down)
            {
                this.adaptativeValueTracker.AdjustValue(AdaptativeValueTrackerFeedback.Lower);
            }

            if (this.CriticityMax.Influence.Trend == InfluenceTrendType.Up)
            {
                this.adaptativeValueTracker.AdjustValue(AdaptativeValueTrackerFeedback.Greater);
            }

            if (this.CriticityMax.Influence.Trend == InfluenceTrendType.Neutral)
            {
                this.adaptativeValueTracker.AdjustValue(AdaptativeValueTrackerFeedback.Good);
            }

            this.Value = (float)this.adaptativeValueTracker.Value;
        }

        /// <summary>
        /// Builds a tracker over the range, passing range/100 and range/2 as the builder's third
        /// and fourth arguments, e.g. [0, 100] gives 1 and 50.
        /// </summary>
        private void CreateAdaptativeValueTracker(float valueMin, float valueMax)
        {
            Diagnostics.Assert(this.AgentDefinition != null);
            if (this.AgentDefinition.DisableAdjustValueTracker)
            {
                return;
            }

            var value = (valueMax - valueMin) / 100d;
            var delta = (valueMax - valueMin) / 2d;
            AdaptativeValueTrackerBuilder adaptativeValueTrackerBuilder = new AdaptativeValueTrackerBuilder();
            this.adaptativeValueTracker = adaptativeValueTrackerBuilder.Build(valueMin, valueMax, value, delta);
        }

        /// <summary>
        /// Runs on every agent subscribed to the sender; only the agent equal to owner records the
        /// influence, tagged with the sender as its source.
        /// </summary>
        private void OnInfluenceRefreshed(object sender, Agent owner, InfluenceTrend<InfluenceTrendType, float> influence)
        {
            // Influence recu
            if (influence == null)
            {
                return;
            }

            var agentSource = sender as Agent;
            Diagnostics.Assert(agentSource != null);

            if (this.Equals(owner))
            {
                Diagnostics.Assert(this.CriticityList != null);
                this.CriticityList.Add(new InteractionTrend<Agent, InfluenceTrend<InfluenceTrendType, float>>(agentSource, influence));
            }
        }

        /// <summary>
        /// Overwrites the stored influence for agentOwner with the new trend and strength, then
        /// raises InfluenceRefreshed. The handler is copied to a local first, so an unsubscription
        /// between the null check and the call cannot leave it null.
        /// </summary>
        private void RefreshInfluence(Agent agentOwner, InfluenceTrendType influenceTrend, float influenceValue)
        {
            if (agentOwner == null)
            {
                throw new ArgumentNullException("agentOwner");
            }

            Diagnostics.Assert(this.influenceModule != null);
            var influence = this.influenceModule.GetInfluence(agentOwner);
            Diagnostics.Assert(influence != null, "Influence Owner " + agentOwner.Path + "doens't exist ");
            influence.Trend = influenceTrend;
            influence.InfluenceValue = influenceValue;

            InfluenceRefreshedEventHandler handler = this.InfluenceRefreshed;
            if (handler != null)
            {
                handler(this, agentOwner, influence);
            }
        }

        /// <summary>
        /// Keeps the entry with the highest strength, and ties go to the earlier entry. The list is
        /// emptied afterwards, so each received influence counts for one selection only; an empty
        /// list leaves the previous CriticityMax in place.
        /// </summary>
        private void SelectCriticityMax()
        {
            Diagnostics.Assert(this.CriticityList != null);
            if (this.CriticityList.Count == 0)
            {
                return;
            }
            this.CriticityMax = this.CriticityList[0];
            Diagnostics.Assert(this.CriticityMax != null);

            for (int index = 1; index < this.CriticityList.Count; index++)
            {
                var influence = this.CriticityList[index];

                if (influence.Influence.InfluenceValue > this.CriticityMax.Influence.InfluenceValue)
                {
                    this.CriticityMax = influence;
                }
            }

            this.CriticityList.Clear();
        }
    }
}
