/*
 * Scores candidate elements for an AI choice. For each element, EvaluateDecisions first checks the
 * prerequisites the helper supplies against SimulationContext. Elements that fail keep their
 * collected failure flags and a score of float.MinValue. The others are scored by summing each
 * parameter's value, read through the shared InterpreterContext and weighted by
 * ParameterContextModifier, then passed through ScoreTransferFunction. The results come back as a
 * new array sorted from highest to lowest score.
 */
using System;
using System.Collections.Generic;

using Cyrotor.Unity.Simulation;
using Cyrotor.Unity.Simulation.Advanced;


namespace Cyrotor.Unity.AI
{
	public class DecisionMaker<T>
	{
		private readonly List<Decision> decisions = new List<Decision>();
		private readonly IAIEvaluationHelper<T> aiEvaluationHelper;
		private InterpreterContext interpreterContext;

		public DecisionMaker(IAIEvaluationHelper<T> aiEvaluationHelper, SimulationObject simulationContext, Func<T, IAIParameter, float> parameterContextModifier = null, Func<T, float, float> scoreTransferFunction = null)
		{
			this.aiEvaluationHelper = aiEvaluationHelper;
			this.ParameterContextModifier = parameterContextModifier;
			this.ScoreTransferFunction = scoreTransferFunction;
			this.interpreterContext = new InterpreterContext(simulationContext);
		}

		public InterpreterContext InterpreterContext
		{
			get { return this.interpreterContext; }
		}

		public Func<T, IAIParameter, float> ParameterContextModifier
		{
			get;
			set;
		}

		public Func<T, float, float> ScoreTransferFunction
		{
			get;
			set;
		}

		public SimulationObject SimulationContext
		{
			get
			{
				return interpreterContext.SimulationObject;
			}
			set
			{
				interpreterContext.SimulationObject = value;
			}
		}

		public SimulationObject SimulationSource
		{
			get;
			set;
		}

		public Decision[] EvaluateDecisions(T[] elements)
		{
			if (elements == null)
			{
				throw new ArgumentNullException("elements");
			}

			Diagnostics.Assert(this.decisions != null);
			this.decisions.Clear();

			for (int i = 0; i < elements.Length; i++)
			{
				T t = elements[i];
				StaticString[] prerequisitesFailureFlags = CheckAIElementPrerequisites(t);
				// Failed elements keep float.MinValue, so they sort below any element that was
				// actually scored.
				float score = float.MinValue;
				if (prerequisitesFailureFlags == null)
				{
					score = ComputeAIElementScore(t);
				}

				decisions.Add(new Decision(t, prerequisitesFailureFlags, score));

			}

			// The comparer compares the second argument to the first, which sorts in descending
			// order: scores 2, 5 and MinValue come out as 5, 2, MinValue. List.Sort is unstable,
			// so equal scores may swap.
			decisions.Sort((Decision right, Decision left) => left.Score.CompareTo(right.Score));
			return decisions.ToArray();
		}

		private StaticString[] CheckAIElementPrerequisites(T element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			Diagnostics.Assert(this.aiEvaluationHelper != null);
			Prerequisite[] prerequisites;
			if (!this.aiEvaluationHelper.TryGetAIPrerequisites(element, out prerequisites))
			{
				// No prerequisites counts as passing.
				return null;
			}

			List<StaticString> list = null;
			for (int i = 0; i < prerequisites.Length; i++)
			{
				Prerequisite prerequisite = prerequisites[i];
				if (!prerequisite.Check(SimulationContext))
				{
					if (list == null)
					{
						list = new List<StaticString>();
					}

					foreach (string flag in prerequisite.Flags)
					{
						list.Add(flag);
					}
				}
			}

			if (list != null && list.Count > 0) return list.ToArray();
			return null;
		}

		private float ComputeAIElementScore(T element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			Diagnostics.Assert(this.aiEvaluationHelper != null);
			IAIParameter[] parameters;
			if (!this.aiEvaluationHelper.TryGetAIParameters(element, out parameters))
			{
				// An element without parameters ranks with prerequisite failures. A true result
				// with a null array instead scores 0 before the transfer function.
				return float.MinValue;
			}

			float score = 0f;
			if (parameters != null)
			{
				for (int i = 0; i < parameters.Length; i++)
				{
					IAIParameter iAIParameter = parameters[i];
					Diagnostics.Assert(iAIParameter != null);
					float value = iAIParameter.GetValue(this.interpreterContext);
					// Without a modifier each weight is 1. Values 0.5 and 2 then give 2.5, and a
					// modifier of 2 on the second gives 4.5.
					float contextModifier = (ParameterContextModifier != null) ? ParameterContextModifier(element, iAIParameter) : 1f;
					score += value * contextModifier;
				}
			}

			if (this.ScoreTransferFunction != null)
			{
				score = this.ScoreTransferFunction(element, score);
			}

			return score;
		}
	}
}
