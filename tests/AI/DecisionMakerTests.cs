/*
 * Tests DecisionMaker on string elements through a helper that makes each digit a parameter named
 * by its position. The element "x" instead has three fixed prerequisites, two of them failing.
 * Parameter weights come from an optional modifier and the summed score from an optional final
 * function. Decisions come back ordered by descending score, with failing elements at
 * float.MinValue and their failure flags collected.
 */
using System.Linq;
using Cyrotor;
using Cyrotor.Unity.AI;
using Cyrotor.Unity.Simulation;
using Cyrotor.Unity.Simulation.Advanced;
using Xunit;

namespace Tests
{
	public class DecisionMakerTests
	{
		private class Parameter : IAIParameter
		{
			private readonly float value;

			public Parameter(string name, float value)
			{
				this.Name = name;
				this.value = value;
			}

			public StaticString Name { get; private set; }

			public float GetValue(InterpreterContext interpreterContext)
			{
				return this.value;
			}
		}

		private class Fixed : Prerequisite
		{
			private readonly bool result;

			public Fixed(bool result, params string[] flags)
			{
				this.result = result;
				this.Flags = flags;
			}

			public override bool Check(SimulationObject simulationObject)
			{
				return this.result;
			}

			public override bool Check(InterpreterContext context)
			{
				return this.result;
			}
		}

		/// <summary>Each element is the string of its parameters' values; "x" fails two of its three prerequisites.</summary>
		private class Helper : IAIEvaluationHelper<string>
		{
			public bool TryGetAIParameters(string element, out IAIParameter[] aiParameters)
			{
				// For "23" this gives P0 = 2 and P1 = 3.
				aiParameters = element.Select((c, i) => (IAIParameter)new Parameter("P" + i, c - '0')).ToArray();
				return true;
			}

			public bool TryGetAIPrerequisites(string element, out Prerequisite[] aiPrerequisites)
			{
				// Only "x" has prerequisites; any other element reports none.
				aiPrerequisites = element == "x" ? new Prerequisite[] { new Fixed(false, "Poor"), new Fixed(true, "Rich"), new Fixed(false, "Far", "Late") } : null;
				return aiPrerequisites != null;
			}
		}

		[Fact]
		public void DecisionMakerScoresTheWeightedSumOfParametersAndGivesFailingElementsTheLowestScore()
		{
			// P0 weighs 0.5 and every other parameter weighs 1, and each sum is then multiplied by
			// 10.
			var maker = new DecisionMaker<string>(new Helper(), null, (element, parameter) => parameter.Name == "P0" ? 0.5f : 1f, (element, score) => score * 10f);
			Decision[] decisions = maker.EvaluateDecisions(new[] { "x", "23", "9" });

			Assert.Equal(new object[] { "9", "23", "x" }, decisions.Select(decision => decision.Element));
			// "9" scores 9 × 0.5 × 10 = 45 and "23" scores (2 × 0.5 + 3) × 10 = 40, while "x"
			// fails its prerequisites and gets float.MinValue.
			Assert.Equal(new[] { 45f, 40f, float.MinValue }, decisions.Select(decision => decision.Score));
			Assert.Null(decisions[0].FailureFlags);
			// The flags of the two failing prerequisites are listed in order, and the passing
			// prerequisite's flag "Rich" is left out.
			Assert.Equal(new[] { "Poor", "Far", "Late" }, decisions[2].FailureFlags.Select(flag => (string)flag));
		}

		[Fact]
		public void WithoutModifierEachParameterWeighsOne()
		{
			var maker = new DecisionMaker<string>(new Helper(), null);
			// With no modifier, "23" scores 2 + 3 = 5.
			Assert.Equal(5f, maker.EvaluateDecisions(new[] { "23" })[0].Score);
			Assert.Throws<System.ArgumentNullException>(() => maker.EvaluateDecisions(null));
		}
	}
}
