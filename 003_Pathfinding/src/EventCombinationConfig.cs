/*
 * Declares no members; everything it holds comes from ProbabilityConfig.
 */
using Cyrotor;

public class EventCombinationConfig : ProbabilityConfig
{
}
