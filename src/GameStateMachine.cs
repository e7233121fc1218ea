/*
 * Module that keeps the current game state as a component on its own GameObject. StateTransition
 * adds the new state and interleaves the old state's exit hooks with the new state's enter hooks.
 * It then destroys the old component and returns the new one.
 */
using System;
using UnityEngine;

public class GameStateMachine : Zenlarel.Module
{
    private GameStateBase currentState = null;
    public static GameStateMachine Instance
    {
        get
        {
            return AppFacade.Instance.GetModule<GameStateMachine>();
        }
    }

	public T StateTransition<T>() where T : GameStateBase
    {
        GameStateBase prevState = currentState;

        // The new state is a component beside the old one, so both exist while the hooks below
        // run.
        currentState = gameObject.AddComponent<T>();
        if (prevState != null)
        {
            prevState.PrepareExit();
        }
        currentState.PrepareEnter();
        
        if (prevState != null)
        {
            prevState.Exit();
        }
        currentState.Enter();

        if (prevState != null)
        {
            prevState.DoneExit();
        }
        currentState.DoneEnter();

        // Unity destroys the old component after the current frame's update, which also stops any
        // coroutines it started.
        UnityEngine.Object.Destroy(prevState);

        return currentState as T;
    }
}
