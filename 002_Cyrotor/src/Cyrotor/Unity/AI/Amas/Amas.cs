/*
 * Root agent group that runs the whole tree a set number of passes per Run and keeps a shared
 * context dictionary. It also holds a debugging routine that drives an adaptive value tracker
 * toward a fixed target while logging each step.
 */
#region using

using System.Collections.Generic;
using Cyrotor.Unity.AI.Amas.AVT;

#endregion

namespace Cyrotor.Unity.AI.Amas
{
    public class Amas : AgentGroup
    {
        public List<DEBUG_avtValue> DEBUGAvtValueList = new List<DEBUG_avtValue>();

        private bool reseted;

        /// <summary>
        /// Passing null as the parent makes this group the root; each Run makes 40 passes unless
        /// IterationCount is changed.
        /// </summary>
        public Amas(AmasDefinition amasDefinition, object context) : base(amasDefinition, null, context)
        {
            this.IterationCount = 40;
            this.AIContext = new Dictionary<StaticString, object>();
        }

        public Dictionary<StaticString, object> AIContext { get; private set; }

        public int IterationCount { get; set; }

        /// <summary>
        /// Drives a tracker built on [0, 1] toward a fixed target, answering Greater below it,
        /// Lower above it and Good within tolerance, and logs the delta and value on each cycle.
        /// The loop has no cycle limit and ends only when the value comes within 0.0001 of the
        /// target.
        /// </summary>
        public static void TestAVT()
        {
            int cycle = 0;
            Diagnostics.Log("SearchedValue = {0}", 0.9208f);

            AdaptativeValueTrackerBuilder adaptativeValueTrackerBuilder = new AdaptativeValueTrackerBuilder();
            var adaptativeValueTracker = adaptativeValueTrackerBuilder.Build(0.0, 1, 0.0000999999974737875, 1);
            while (UnityEngine.Mathf.Abs((float)(adaptativeValueTracker.Value - 0.920799970626831)) > 0.0001f)
            {
                Diagnostics.Log("============================");
                Diagnostics.Log("Cycle number " + (++cycle));
                Diagnostics.Log("DeltaValue = " + adaptativeValueTracker.AdvancedAdaptativeValueTracker.DeltaManager.Delta);
                Diagnostics.Log("CurrentValue = " + adaptativeValueTracker.Value);

                if (adaptativeValueTracker.Value - 0.920799970626831 < 0.0000999999974737875)
                {
                    adaptativeValueTracker.AdjustValue(AdaptativeValueTrackerFeedback.Greater);
                    Diagnostics.Log("-> Increasing value");
                }
                else if (adaptativeValueTracker.Value - 0.920799970626831 > 0.0000999999974737875)
                {
                    adaptativeValueTracker.AdjustValue(AdaptativeValueTrackerFeedback.Lower);
                    Diagnostics.Log("-> Decreasing value");
                }
                else
                {
                    adaptativeValueTracker.AdjustValue(AdaptativeValueTrackerFeedback.Good);
                    Diagnostics.Log("-> Good value");
                }

                Diagnostics.Log("DeltaValue = " + adaptativeValueTracker.AdvancedAdaptativeValueTracker.DeltaManager.Delta);
                Diagnostics.Log("CurrentValue = " + adaptativeValueTracker.Value);
            }
        }

        public override void Reset()
        {
            base.Reset();
            this.reseted = true;
        }

        /// <summary>
        /// Each Run needs a Reset before it, because the flag Reset sets is cleared at the end. A
        /// non-positive iterationNumber falls back to IterationCount, e.g. Run() makes 40 passes
        /// and Run(5) makes 5.
        /// </summary>
        public virtual void Run(int iterationNumber = -1)
        {
            if (!this.reseted)
            {
                Diagnostics.LogWarning("Can't run the agent group {0} because it is not reseted.", this.Name);
                return;
            }

            Diagnostics.Assert(this.IterationCount > 0);
            uint count = (uint)(iterationNumber <= 0 ? this.IterationCount : iterationNumber);
            for (int x = 0; x < count; x++)
            {
                this.RunOnce();
            }

            this.reseted = false;
        }

        /// <summary>
        /// Holds a name and a float array whose size the constructor fixes; the name starts empty.
        /// </summary>
        public class DEBUG_avtValue
        {
            public StaticString Name;
            public float[] ValueList;

            public DEBUG_avtValue(int size)
            {
                this.Name = string.Empty;
                this.ValueList = new float[size];
            }
        }
    }
}
