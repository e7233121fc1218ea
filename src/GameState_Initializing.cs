/*
 * First game state: on Enter it starts a coroutine that adds the core modules to AppFacade over
 * two frames, then switches to GameState_Upgrading.
 */
using System.Collections;
using UnityEngine;

public class GameState_Initializing : GameStateBase
{
    public override void Enter()
    {
        StartCoroutine(LoadProcess());
    }

    private IEnumerator LoadProcess()
    {
        // Waiting a frame lets StateTransition, which called Enter, finish its remaining hooks
        // before any module is added.
        yield return null;
        AppFacade.Instance.AddModule<FileHelper>();

        AppFacade.Instance.AddModule<ZipUtil>();

        AppFacade.Instance.AddModule<BlueTooth>();

        yield return null;
        AppFacade.Instance.AddModule<WexinManager>();

        AppFacade.Instance.AddModule<HuaweiManager>();

        AppFacade.Instance.AddModule<NetworkManager>();

        AppFacade.Instance.AddModule<SQLiteManager>();

        AppFacade.Instance.AddModule<TvUtil>();

        AppFacade.Instance.AddModule<ConsoleUtil>();

        AppFacade.Instance.AddModule<StoreKitUtil>();

        AppFacade.Instance.AddModule<ReceptorManager>();

        // This is the last step, since the transition destroys this state along with its
        // coroutine.
        GameStateMachine.Instance.StateTransition<GameState_Upgrading>();
    }
}
