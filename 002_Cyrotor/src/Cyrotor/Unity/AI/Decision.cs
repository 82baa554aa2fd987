/*
 * Immutable result of scoring one element, carrying the element, its score and any prerequisite
 * failure flags.
 */
using System;

using Cyrotor.Unity.Simulation.Advanced;


namespace Cyrotor.Unity.AI
{
	public struct Decision
	{
		public readonly object Element;
		public readonly float Score;
		public readonly StaticString[] FailureFlags;

		public Decision(object element, StaticString[] failureFlags, float score)
		{
			Element = element;
			FailureFlags = failureFlags;
			Score = score;
		}

		#region Object Overrides

		public override string ToString()
		{
			string info;

			// Flags are listed only when Score is NaN; any other score prints the score instead.
			if (float.IsNaN(Score) && FailureFlags != null)
			{
				info = "Failures: ";
				for (int i = 0; i < FailureFlags.Length; i++)
				{
					info += (string)FailureFlags[i];
					if (i < FailureFlags.Length - 1) info += ", ";
				}
			}
			else
			{
				info = string.Format("Score: {0}", Score);
			}

			return string.Format("AI.Decision Element: {0} - {1}", Element.ToString(), info);
		}

		#endregion
	}
}
