/*
 * Runtime whose state machine starts in the out-of-game state and also registers the in-game
 * state.
 */
using UnityEngine;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Runtime;

public class Runtime : Cyrotor.Unity.Runtime.Runtime
{
	public Runtime()
	{
        FiniteStateMachine.RegisterInitialState(new RuntimeState_OutGame());
        FiniteStateMachine.RegisterState(new RuntimeState_Game());
	}
}
