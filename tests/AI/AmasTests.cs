/*
 * Exercises the AMAS agents and the adaptive value tracker. The first test writes a curve table,
 * two agent definitions and a group to temporary XML files and loads them into the process-wide
 * databases. It then builds the group and drives its Initialize and Load enumerators to the end.
 * It resets and runs the group, then rolls the databases back to the revision it started from. The
 * other two tests feed the tracker feedback and check its value and delta.
 */
using System.Collections;
using System.IO;
using Cyrotor.Unity.AI.Amas;
using Cyrotor.Unity.AI.Amas.AVT;
using Cyrotor.Unity.Framework;
using Xunit;

namespace Tests
{
	public class AmasTests
	{
		/// <summary>
		/// Starts every agent halfway through its range, so an agent defined with ValueMin 0 and
		/// ValueMax 100 starts at 50.
		/// </summary>
		public class HalfwayAgent : Agent
		{
			protected override void ComputeInitValue()
			{
				this.ValueInit = (this.ValueMin + this.ValueMax) / 2f;
			}
		}

		/// <summary>
		/// The same name always maps to the same temporary path, so a later run overwrites the
		/// earlier file.
		/// </summary>
		private static string WriteFile(string name, string xml)
		{
			string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), name + ".xml");
			File.WriteAllText(path, xml);
			return path;
		}

		/// <summary>
		/// Drives a coroutine-style enumerator synchronously, ignoring whatever it yields.
		/// </summary>
		private static void RunToEnd(IEnumerator enumerator)
		{
			while (enumerator.MoveNext())
			{
			}
		}

		/// <summary>
		/// Need's falling curve pushes its value up; the influence it receives from Supply sends its
		/// criticity back to Supply, against Supply's value for a positive influence, with it for a negative one.
		/// </summary>
		[Theory]
		[InlineData(10f, 0f)]
		[InlineData(-10f, 100f)]
		public void AnAmasAgentGroupReadFromItsDefinitionsUpdatesItsAgentsValuesFromTheirInfluencesAndInteractions(float influence, float supplyValue)
		{
			// Written into both agent definitions so that the group instantiates HalfwayAgent for
			// each of them.
			string type = typeof(HalfwayAgent).AssemblyQualifiedName;
			// Taken before loading so that the finally block removes these test definitions from
			// the shared databases for later tests.
			int revision = Databases.CurrentRevision;
			Assert.True(Databases.LoadDatabase<AnimationCurve>(WriteFile("AmasCurves", "<Datatable><AnimationCurve Name=\"AmasTestFalling\"><Key><time>0</time><value>1</value></Key><Key><time>1</time><value>0</value></Key></AnimationCurve></Datatable>")));
			Assert.True(Databases.LoadDatabase<AgentDefinition>(WriteFile("AmasAgents", "<Datatable>"
				+ "<Agent Name=\"AmasTestNeed\" AssemblyQualifiedName=\"" + type + "\"><CurveReference Name=\"AmasTestFalling\"/><ValueMin>0</ValueMin><ValueMax>100</ValueMax>"
				+ "<InfluencesReceived><Influence OriginAgentReference=\"AmasTestSupply\" Value=\"" + influence + "\"/></InfluencesReceived></Agent>"
				+ "<Agent Name=\"AmasTestSupply\" AssemblyQualifiedName=\"" + type + "\"><ValueMin>0</ValueMin><ValueMax>100</ValueMax></Agent></Datatable>")));
			Assert.True(Databases.LoadDatabase<AmasDefinition>(WriteFile("AmasGroups", "<Datatable><Amas Name=\"AmasTest\"><AgentReference Name=\"AmasTestNeed\"/><AgentReference Name=\"AmasTestSupply\"/></Amas></Datatable>")));
			try
			{
				var amas = new Amas(Databases.GetDatabase<AmasDefinition>().GetValue("AmasTest"), null);
				RunToEnd(amas.Initialize());
				RunToEnd(amas.Load());
				amas.Reset();
				// Supply has no curve or influence applied yet, so it holds HalfwayAgent's 50.
				Assert.Equal(50f, amas.GetAgent("AmasTestSupply").Value);

				// Five steps, after which Need has hit its ValueMax in both cases.
				amas.Run(5);

				Assert.Equal(100f, amas.GetAgent("AmasTestNeed").Value);
				// With an influence of 10, Supply is driven down to 0. With -10, it is driven up
				// to 100.
				Assert.Equal(supplyValue, amas.GetAgent("AmasTestSupply").Value);
			}
			finally
			{
				Databases.RollbackTo(revision);
			}
		}

		[Fact]
		public void AnAdaptiveValueTrackerMovesItsValueTowardTheFeedbackItGets()
		{
			// Range 0 to 100 with a delta floor of 0.01, starting from 50, as the bounds test
			// below shows by its use of the same argument order.
			IAdaptativeValueTracker tracker = new AdaptativeValueTrackerBuilder().Build(0.0, 100.0, 0.01, 50.0);
			for (int i = 0; i < 60; i++)
			{
				// Asks for more below 69.99 and for less above 70.01, and reports Good inside that
				// band.
				var feedback = tracker.Value < 69.99 ? AdaptativeValueTrackerFeedback.Greater : tracker.Value > 70.01 ? AdaptativeValueTrackerFeedback.Lower : AdaptativeValueTrackerFeedback.Good;
				// Read before AdjustValue, so the assertion checks that GetValueIf predicts
				// exactly the value that the adjustment then produces.
				double expected = tracker.AdvancedAdaptativeValueTracker.GetValueIf(feedback);
				tracker.AdjustValue(feedback);
				Assert.Equal(expected, tracker.Value);
			}

			Assert.InRange(tracker.Value, 69.99, 70.01);
			Assert.InRange(tracker.AdvancedAdaptativeValueTracker.DeltaManager.Delta, 0.01, 1.0);
		}

		[Fact]
		public void TheTrackerStaysWithinItsBoundsAndItsDeltaWithinDeltaMinAndTheRange()
		{
			// Range -1 to 1, delta floor 0.5, starting at the upper bound.
			IAdaptativeValueTracker tracker = new AdaptativeValueTrackerBuilder().Build(-1.0, 1.0, 0.5, 1.0);
			for (int i = 0; i < 4; i++)
			{
				tracker.AdjustValue(AdaptativeValueTrackerFeedback.Greater);
			}

			// Asking for more at the bound leaves the value at 1.0, while the delta grows only to
			// 2.0, the width of the range.
			Assert.Equal(1.0, tracker.Value);
			Assert.Equal(2.0, tracker.AdvancedAdaptativeValueTracker.DeltaManager.Delta);
			for (int i = 0; i < 4; i++)
			{
				tracker.AdjustValue(i % 2 == 0 ? AdaptativeValueTrackerFeedback.Lower : AdaptativeValueTrackerFeedback.Greater);
			}

			// Four alternating feedbacks bring the delta from 2.0 down to its 0.5 floor.
			Assert.Equal(0.5, tracker.AdvancedAdaptativeValueTracker.DeltaManager.Delta);
		}
	}
}
