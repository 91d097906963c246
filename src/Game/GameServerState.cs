/*
 * Base class for the server states. When a state begins, it starts its DoRun coroutine, and each
 * Run call advances the coroutine one step until it finishes. Subclasses put their work in DoRun
 * and can use helpers to wait while showing loading progress, or to check whether all connected
 * clients report a given client state. An exception escaping the coroutine is logged, and the
 * runtime state machine is sent to its out-of-game state with an exception popup.
 */
using System;
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Sandbox;
using UnityEngine;
using Diagnostics = Cyrotor.Diagnostics;

namespace Cyrotor.Mercury.Game
{
  internal abstract class GameServerState : FiniteState
  {
    public GameServerState(GameServer gameServer)
    {
      this.GameServer = gameServer;
    }

    protected GameServer GameServer { get; private set; }

    public override void Begin(params object[] parameters)
    {
      base.Begin(parameters);
      this.coroutine = Cyrotor.Coroutine.StartCoroutine(DoRun(parameters), new EventHandler<CoroutineExceptionEventArgs>(this.ExceptionHandler));
    }

    public override void Run()
    {
      base.Run();

      if (this.coroutine != null)
      {
        this.coroutine.Run();

        // Clearing the reference stops Run from stepping a coroutine that has already finished.
        if (this.coroutine.IsFinished)
        {
          this.coroutine = null;
        }
      }
    }

    protected virtual IEnumerator DoRun(params object[] parameters)
    {
      yield break;
    }

    /// <summary>
    /// Yields before adding each frame's delta time and reports progress after each frame. For
    /// example, waiting 1 second at 0.25 s per frame finishes after four frames.
    /// </summary>
    protected IEnumerator DoWaitForSeconds(string taskName, float seconds)
    {
      float accumulator = 0;
      while (accumulator < seconds)
      {
        yield return null;
        accumulator += UnityEngine.Time.deltaTime;
        LoadingScreen.SetProgress(taskName, accumulator, seconds);
      }
    }

    /// <summary>
    /// Clients not flagged Connected are skipped, so with no connected clients this returns true.
    /// The comparison is by exact type.
    /// </summary>
    protected bool VerifyGameClientStateSynchronization<TState>() where TState : GameClientState
    {
      var t = typeof(TState);

      foreach (var c in this.GameServer.ClientConnections.Values)
      {
        if ((c.Flags & GameClientConnection.ClientFlags.Connected) != 0 && c.GameClientState != t)
        {
          return false;
        }
      }

      return true;
    }

    private void ExceptionHandler(object sender, CoroutineExceptionEventArgs e)
    {
      Diagnostics.LogException(e.Exception);
      var runtimeService = Cyrotor.Framework.Services.GetService<IRuntimeService>();
      var runtime = runtimeService.Runtime;
      var runtimeFsm = runtime.FiniteStateMachine;

      runtimeFsm.PostStateChange(typeof(RuntimeState_OutGame), new ExceptionPopup(e.Exception));
    }

    private Cyrotor.Coroutine coroutine;
  }
}
