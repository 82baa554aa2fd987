/*
 * Common base for the project's runtime states; it adds nothing to FiniteState.
 */
using Cyrotor.Unity.Framework;

public class RuntimeState : FiniteState
{
}
