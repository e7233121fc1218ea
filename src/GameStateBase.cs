using UnityEngine;

/// <summary>
/// Base of the start-up states. The state machine calls the hooks in this order: PrepareExit
/// (old), PrepareEnter (new), Exit (old), Enter (new), DoneExit (old), DoneEnter (new).
/// </summary>
public class GameStateBase : MonoBehaviour
{
    public virtual void PrepareEnter()
    {
    }

    public virtual void Enter()
    {
    }

    public virtual void DoneEnter()
    {
    }

    public virtual void PrepareExit()
    {
    }

    public virtual void Exit()
    {
    }

    public virtual void DoneExit()
    {
    }
}
