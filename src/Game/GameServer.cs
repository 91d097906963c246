/*
 * Runs the host side of a game session: a state machine of server states drives the game forward,
 * while each frame LateUpdate drains incoming client messages and answers pending save download
 * requests. Per-client bookkeeping lives in ClientConnections, keyed by network identifier, whose
 * flags track connection, authentication and download progress. Each change to a client's
 * connection or reported state is copied into the session metadata string "gcs", one character per
 * slot. DoStart must run before LateUpdate can do any work, because it acquires the services and
 * the message sender and receiver. DoShutdown disconnects clients and then releases what DoStart
 * acquired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cyrotor.Framework;
using Cyrotor.Framework.Authentication;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Framework.Storage;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Serialization;
using Diagnostics = Cyrotor.Diagnostics;

namespace Cyrotor.Mercury.Game
{
  internal class GameServer : GameInterface
  {
    public GameServer(Session.Session session, bool rehost = false)
      : base(session)
    {
      this.ClientConnections = new Dictionary<NetworkIdentifier, GameClientConnection>();

      // With rehost the server starts in PlayingGame and skips the bootstrapper, so it resumes a
      // running game. Both states are registered either way, so either one can still be posted
      // later.
      if (rehost)
      {
        this.FiniteStateMachine.RegisterInitialState(new GameServerState_PlayingGame(this));
        this.FiniteStateMachine.RegisterState(new GameServerState_Bootstrapper(this));
      }
      else
      {
        this.FiniteStateMachine.RegisterInitialState(new GameServerState_Bootstrapper(this));
        this.FiniteStateMachine.RegisterState(new GameServerState_PlayingGame(this));
      }

      this.FiniteStateMachine.RegisterState(new GameServerState_GameStartedAndReady(this));
      this.FiniteStateMachine.RegisterState(new GameServerState_StartGame(this));
      this.FiniteStateMachine.RegisterState(new GameServerState_WaitingForPlayers(this));
    }

    /// <summary>
    /// An entry is created on a client's first connection message and stays until DoShutdown clears
    /// the dictionary. Disconnection does not remove the entry; it resets the entry's flags to None
    /// and its reported state to null.
    /// </summary>
    internal Dictionary<NetworkIdentifier, GameClientConnection> ClientConnections { get; private set; }

    private IAuthenticationService AuthenticationService { get; set; }

    private IMessageSender MessageSender { get; set; }

    private IMessageReceiver MessageReceiver { get; set; }

    private INetworkingService NetworkingService { get; set; }

    private IGameSerializationService GameSerializationService { get; set; }

    public override IEnumerator DoShutdown()
    {
      // Disconnect must run first. It sends through MessageSender and closes connections through
      // NetworkingService and AuthenticationService, all of which are released below. It also
      // needs the entries that the next line clears.
      this.Disconnect();
      this.ClientConnections.Clear();

      if (this.AuthenticationService != null)
      {
        this.AuthenticationService.AuthenticationSessionChange -= this.IAuthenticationService_AuthenticationSessionChange;
        this.AuthenticationService = null;
      }

      if (this.NetworkingService != null)
      {
        this.NetworkingService.ConnectionFailed -= this.INetworkingService_ConnectionFailed;

        if (this.MessageSender != null)
        {
          this.NetworkingService.ReleaseMessageController(this.MessageSender);
          this.MessageSender = null;
        }

        if (this.MessageReceiver != null)
        {
          this.NetworkingService.ReleaseMessageController(this.MessageReceiver);
          this.MessageReceiver = null;
        }

        this.NetworkingService = null;
      }

      this.Session.MemberChange -= this.Session_MemberChange;
      this.GameSerializationService = null;

      yield return base.DoShutdown();
    }

    public override IEnumerator DoStart()
    {
      this.Session.MemberChange += this.Session_MemberChange;

      // The authentication service is fetched and subscribed only in network mode. In solo mode it
      // stays null and nothing here sets the Authenticated flag.
      if (this.Session.SessionMode == SessionMode.Network)
      {
        this.AuthenticationService = Cyrotor.Framework.Services.GetService<IAuthenticationService>();

        if (this.AuthenticationService == null)
        {
          throw new MissingServiceException(typeof(IAuthenticationService));
        }

        this.AuthenticationService.AuthenticationSessionChange += this.IAuthenticationService_AuthenticationSessionChange;
      }

      this.GameSerializationService = Cyrotor.Framework.Services.GetService<IGameSerializationService>();

      if (this.GameSerializationService == null)
      {
        throw new MissingServiceException(typeof(IGameSerializationService));
      }

      this.NetworkingService = Cyrotor.Framework.Services.GetService<INetworkingService>();

      if (this.NetworkingService == null)
      {
        throw new MissingServiceException(typeof(INetworkingService));
      }

      this.NetworkingService.ConnectionFailed += this.INetworkingService_ConnectionFailed;
      this.MessageSender = this.NetworkingService.CreateMessageSender();
      this.MessageReceiver = this.NetworkingService.CreateMessageReceiver();
      // Subscribes the receiver to the message type numbers in SubscribedMessages. ProcessMessage
      // handles four client message classes.
      this.MessageReceiver.SubscribeToMessages(SubscribedMessages);

      yield return base.DoStart();
    }

    public override void LateUpdate()
    {
      base.LateUpdate();
      // Messages are processed before download requests, so a request received this frame is
      // answered in the same frame if the current state accepts download responses.
      this.ProcessMessages();
      this.RespondToGameDownloadRequests();
    }

    private void Disconnect()
    {
      Diagnostics.Log("Sending disconnection message...");

      Message message = new GameServerDisconnectionMessage();
      // Only clients flagged Connected are sent the shutdown notice.
      var arrayNetworkIdentifiers = this.ClientConnections.Values.Where(match =>
              (match.Flags & GameClientConnection.ClientFlags.Connected) == GameClientConnection.ClientFlags.Connected
            ).Select(match =>
              match.NetworkIdentifier
            ).ToArray();
      this.MessageSender.SendMessage(
        message,
        arrayNetworkIdentifiers,
        -1,
        SendMode.Reliable
      );

      // Every entry goes through ClientDisconnected, with forceNetworkTick passed on to
      // CloseConnection. Entries that are already reset make it return false, but the log line
      // still runs for each of them.
      foreach (GameClientConnection gameClientConnection in this.ClientConnections.Values)
      {
        this.ClientDisconnected(gameClientConnection.NetworkIdentifier, false, true);

        Diagnostics.Log("Client {0} was disconnected (game server shutdown).", new object[1]
        {
          gameClientConnection.NetworkIdentifier.ToString()
        });
      }
    }

    private void ProcessMessage(Message message, NetworkIdentifier networkIdentifier)
    {
      if (message is GameClientConnectionMessage)
      {
        // The success flag tells the client whether it is a session member. The connection is
        // recorded and flagged Connected whether or not it is a member.
        Message responseMessage = new GameServerConnectionResponseMessage(this.Session.HasMember(networkIdentifier));
        this.MessageSender.SendMessage(responseMessage, networkIdentifier, SendMode.Reliable);

        GameClientConnection gameClientConnection;

        // A returning client reuses its existing entry, whose flags were cleared when it
        // disconnected.
        if (!this.ClientConnections.TryGetValue(networkIdentifier, out gameClientConnection))
        {
          gameClientConnection = new GameClientConnection(networkIdentifier);
          this.ClientConnections.Add(networkIdentifier, gameClientConnection);
        }

        gameClientConnection.Flags |= GameClientConnection.ClientFlags.Connected;

        this.UpdateGameClientState(networkIdentifier);
      }
      else if (message is GameClientDownloadGameMessage)
      {
        GameClientConnection gameClientConnection;

        // Requests from identifiers with no entry are ignored. Each request raises the pending
        // count. A client that asks twice before the responses go out is still answered once,
        // because the DownloadGameRequested flag is a single bit.
        if (this.ClientConnections.TryGetValue(networkIdentifier, out gameClientConnection))
        {
          Message acknowledgeMessage = new GameServerDownloadGameAcknowledgeMessage();
          this.MessageSender.SendMessage(acknowledgeMessage, networkIdentifier, SendMode.Reliable);
          gameClientConnection.Flags |= GameClientConnection.ClientFlags.DownloadGameRequested | GameClientConnection.ClientFlags.DownloadGameAcknowledged;
          this.numberOfClientDownloadGameRequests++;
          this.UpdateGameClientState(networkIdentifier);
        }
      }
      else if (message is GameClientStateMessage stateMessage)
      {
        GameClientConnection gameClientConnection;

        if (this.ClientConnections.TryGetValue(networkIdentifier, out gameClientConnection))
        {
          // Type.GetType returns null when the name cannot be resolved. UpdateGameClientState then
          // writes 'x' for that client's slot.
          Type t = Type.GetType(stateMessage.GameClientStateFullName);
          gameClientConnection.GameClientState = t;
          this.UpdateGameClientState(networkIdentifier);
        }
      }
      else if (message is GameClientDisconnectionMessage)
      {
        this.ClientDisconnected(networkIdentifier);
        Diagnostics.Log("Client {0} disconnected (received disconnection message).", new object[1]
        {
          networkIdentifier
        });
        // ClientDisconnected has already nulled the reported state, so this writes 'x' into the
        // client's slot.
        this.UpdateGameClientState(networkIdentifier);
      }
    }

    private void ProcessMessages()
    {
      if (this.MessageReceiver == null)
      {
        return;
      }

      Message message;
      NetworkIdentifier networkIdentifier;

      // Drains every queued message in one call, not just one per frame.
      while (this.MessageReceiver.TryReceiveMessage(out message, out networkIdentifier))
      {
        this.ProcessMessage(message, networkIdentifier);
      }
    }

    private void RespondToGameDownloadRequests()
    {
      if (numberOfClientDownloadGameRequests <= 0)
      {
        return;
      }

      // Only states implementing IGameServerState_ReadyForGameDownloadResponse can answer; here
      // that means GameStartedAndReady and PlayingGame. In any other state the pending count is
      // kept, and the requests are retried on the next LateUpdate.
      IGameServerState_ReadyForGameDownloadResponse gameServerState_ReadyForGameDownloadResponse = this.FiniteStateMachine.CurrentState as IGameServerState_ReadyForGameDownloadResponse;

      if (gameServerState_ReadyForGameDownloadResponse == null)
      {
        return;
      }

      StorageContainerInfo hotJoinSave = default(StorageContainerInfo);
      bool isHotJoinRequested = false;

      // While session metadata says the game is playing, the sandbox manager is asked for a
      // hot-join save covering every client with a pending request. If it declines, nothing is
      // sent and the count is kept so the next frame tries again.
      if (this.Session.Metadata.GetMetadata<bool>("PlayingGame"))
      {
        if (!SandboxManager.TryHotJoin(this.ClientConnections.Values.Where(gameClientConnection => (gameClientConnection.Flags & GameClientConnection.ClientFlags.DownloadGameRequested) == GameClientConnection.ClientFlags.DownloadGameRequested).Select(gameClientConnection => gameClientConnection.NetworkIdentifier).ToArray(), out hotJoinSave))
        {
          return;
        }

        isHotJoinRequested = true;
      }

      // When there is no hot-join container, the method falls back to the serialization service's
      // current save descriptor. If no descriptor exists yet, the requests stay pending.
      if (!hotJoinSave.ContainerExists())
      {
        if (this.GameSerializationService.GameSaveDescriptor == null)
        {
          return;
        }

        hotJoinSave = this.GameSerializationService.GameSaveDescriptor.StorageContainerInfo;
      }

      IStorageContainerReadHandle storageContainerReadHandle = null;
      GameSaveMetadata gameSaveMetadata = new GameSaveMetadata(hotJoinSave);
      byte[] descriptorBytes = null;
      byte[] sandboxBytes = null;
      byte[] aiBytes = null;

      try
      {
        // The container is opened, read and closed synchronously, so the whole read completes
        // within this frame.
        var openOperation = hotJoinSave.OpenStorageContainerRead();
        openOperation.WaitForCompletion();
        storageContainerReadHandle = openOperation.Result;
        SaveHelper.ReadStorageContainerContentToBytes(storageContainerReadHandle, gameSaveMetadata, ref descriptorBytes, ref sandboxBytes, ref aiBytes);
        hotJoinSave.CloseStorageContainer(storageContainerReadHandle).WaitForCompletion();
      }
      catch (Exception exception)
      {
        // A handle that was already opened is aborted before the exception propagates. Because the
        // flags and the pending count are unchanged, the requests are retried on a later call.
        if (storageContainerReadHandle != null)
        {
          hotJoinSave.AbortStorageContainer(storageContainerReadHandle).WaitForCompletion();
        }

        throw exception;
      }

      // Every pending client gets the same bytes. Its flags move from requested and acknowledged
      // to responded, which turns its "gcs" character from 'z' to 'd' while it is in the download
      // state.
      foreach (GameClientConnection gameClientConnection in this.ClientConnections.Values)
      {
        if ((gameClientConnection.Flags & GameClientConnection.ClientFlags.DownloadGameRequested) == GameClientConnection.ClientFlags.DownloadGameRequested)
        {
          // The serialization format is derived from the descriptor's file name.
          SerializationFormat serializationFormatFromPath = Path.GetSerializationFormatFromPath(gameSaveMetadata.DescriptorFileName);
          Message downloadResponse = new GameServerDownloadGameResponseMessage(
            gameSaveMetadata.Version,
            serializationFormatFromPath,
            descriptorBytes,
            sandboxBytes,
            aiBytes,
            isHotJoinRequested);

          this.MessageSender.SendMessage(downloadResponse, gameClientConnection.NetworkIdentifier, SendMode.Reliable);
          gameClientConnection.Flags &= ~GameClientConnection.ClientFlags.DownloadGameRequested;
          gameClientConnection.Flags &= ~GameClientConnection.ClientFlags.DownloadGameAcknowledged;
          gameClientConnection.Flags |= GameClientConnection.ClientFlags.DownloadGameResponded;
          this.UpdateGameClientState(gameClientConnection.NetworkIdentifier);
        }
      }

      // Reset only after all pending clients have been answered. An exception above leaves the
      // count positive.
      this.numberOfClientDownloadGameRequests = 0;
    }

    /// <summary>
    /// Returns false for an unknown identifier or an entry whose flags are already None, so a
    /// second disconnect of the same client does nothing. Otherwise it ends any authentication
    /// session before closing the connection. It then clears every flag, including the download
    /// flags, and the reported state, and returns true.
    /// </summary>
    private bool ClientDisconnected(NetworkIdentifier identifier, bool notifySandbox = true, bool forceNetworkTick = false)
    {
      GameClientConnection gameClientConnection;

      if (!this.ClientConnections.TryGetValue(identifier, out gameClientConnection))
      {
        return false;
      }

      if (gameClientConnection.Flags == GameClientConnection.ClientFlags.None)
      {
        return false;
      }

      if ((gameClientConnection.Flags & GameClientConnection.ClientFlags.Authenticated) == GameClientConnection.ClientFlags.Authenticated)
      {
        Diagnostics.Log("Terminating authentication session with {0}...", new object[1]
        {
          gameClientConnection.NetworkIdentifier
        });
        this.AuthenticationService.TerminateAuthenticationSession(gameClientConnection.NetworkIdentifier);
        gameClientConnection.Flags &= ~GameClientConnection.ClientFlags.Authenticated;
      }

      if ((gameClientConnection.Flags & GameClientConnection.ClientFlags.Connected) == GameClientConnection.ClientFlags.Connected)
      {
        Diagnostics.Log("Closing P2P session with {0}...", new object[1]
        {
          gameClientConnection.NetworkIdentifier
        });
        this.NetworkingService.CloseConnection(identifier, forceNetworkTick);
        gameClientConnection.Flags &= ~GameClientConnection.ClientFlags.Connected;
      }

      gameClientConnection.Flags = GameClientConnection.ClientFlags.None;
      gameClientConnection.GameClientState = null;

      return true;
    }

    private void IAuthenticationService_AuthenticationSessionChange(object sender, AuthenticationSessionChangeEventArgs e)
    {
      GameClientConnection gameClientConnection;

      // Events for identifiers with no entry are logged and ignored; the log text ties this case
      // to rehosting.
      if (!this.ClientConnections.TryGetValue(e.RemoteIdentifier, out gameClientConnection))
      {
        Diagnostics.LogWarning("Client {0} has no active connection to server. This is okay in case of rehost.", new object[1]
        {
          e.RemoteIdentifier
        });

        return;
      }

      switch (e.Result)
      {
        case AuthenticationResult.AuthenticationSuccess:
          // Authentication is recorded only for clients already flagged Connected.
          if ((gameClientConnection.Flags & GameClientConnection.ClientFlags.Connected) == 0)
          {
            Diagnostics.LogError("Client {0} is flagged as not connected.", new object[1]
            {
              e.RemoteIdentifier
            });

            return;
          }

          gameClientConnection.Flags |= GameClientConnection.ClientFlags.Authenticated;
          Diagnostics.Log("Client {0} has successfully authenticated.", new object[1]
          {
            e.RemoteIdentifier
          });
          break;

        case AuthenticationResult.AuthenticationRevoked:
          if ((gameClientConnection.Flags & GameClientConnection.ClientFlags.Authenticated) == GameClientConnection.ClientFlags.Authenticated)
          {
            gameClientConnection.Flags &= ~GameClientConnection.ClientFlags.Authenticated;
            Diagnostics.Log("Client {0} has revoked its auth ticket.", new object[1] { e.RemoteIdentifier });
          }

          break;

        // A failed or timed-out authentication only logs; the client's flags and connection are
        // left as they are.
        case AuthenticationResult.AuthenticationTimedOut:
        case AuthenticationResult.AuthenticationFailed:
          Diagnostics.LogWarning("Client {0} failed to authenticate.", new object[1]
          {
            e.RemoteIdentifier
          });
          break;

        default:
            throw new ArgumentOutOfRangeException();
      }
    }

    private void INetworkingService_ConnectionFailed(object sender, ConnectionFailedEventArgs e)
    {
      // Connection failures for the local member's own identifier are ignored, as is every event
      // once Session is null.
      if (this.Session == null || e.NetworkIdentifier == this.Session.LocalMember.NetworkIdentifier)
        return;

      this.ClientDisconnected(e.NetworkIdentifier);
      Diagnostics.Log("Client {0} disconnected (connection failed).", new object[1]
      {
        e.NetworkIdentifier
      });
      this.UpdateGameClientState(e.NetworkIdentifier);
    }

    private void Session_MemberChange(object sender, MemberChangeEventArgs e)
    {
    }

    /// <summary>
    /// Rebuilds the "gcs" metadata string, one character per session slot. It starts from the
    /// previous string, or from all 'x' when there is none, and changes only the character of the
    /// first slot assigned to the given identifier. Example: with three slots and no previous value
    /// it starts as "xxx"; if slot 1 belongs to a client reporting GameClientState_PlayingGame, the
    /// stored result is "xpx". A state name not listed below leaves that slot's character
    /// unchanged.
    /// </summary>
    private void UpdateGameClientState(NetworkIdentifier networkIdentifier)
    {
      int numberOfSlots = this.Session.Slots.Count;
      StringBuilder stringBuilder = new StringBuilder(numberOfSlots);
      string previousGameClientStates = this.Session.Metadata.GetMetadata("gcs");

      if (string.IsNullOrEmpty(previousGameClientStates))
      {
        stringBuilder.Append('x', numberOfSlots);
      }
      else
      {
        stringBuilder.Append(previousGameClientStates);
      }

      for (int i = 0; i < numberOfSlots; i++)
      {
        Session.SessionSlot sessionSlot = this.Session.Slots[i];

        if (sessionSlot.AssignedUser != null && sessionSlot.AssignedUser.NetworkIdentifier == networkIdentifier)
        {
          GameClientConnection gameClientConnection;

          if (this.ClientConnections.TryGetValue(sessionSlot.AssignedUser.NetworkIdentifier, out gameClientConnection) && gameClientConnection.GameClientState != null)
          {
            switch (gameClientConnection.GameClientState.Name)
            {
              case "GameClientState_DownloadGame":
                // 'z' means the client is downloading but no response has been sent yet; 'd' means
                // the response has been sent.
                stringBuilder[i] = (gameClientConnection.Flags & GameClientConnection.ClientFlags.DownloadGameResponded) == 0 ? 'z' : 'd';
                break;

              case "GameClientState_GameStartedAndReady":
                stringBuilder[i] = 'r';
                break;

              case "GameClientState_PlayingGame":
                stringBuilder[i] = 'p';
                break;

              case "GameClientState_Rehost_Authentication":
              case "GameClientState_Rehost_ConnectingToServer":
              case "GameClientState_Rehost_Initiate":
                stringBuilder[i] = 'h';
                break;

              case "GameClientState_StartGame":
                stringBuilder[i] = 's';
                break;

              case "GameClientState_WaitingForPlayers":
                stringBuilder[i] = 'w';
                break;
            }
          }
          else
          {
            // No connection entry or no reported state gives 'x'.
            stringBuilder[i] = 'x';
          }

          break;
        }
      }

      this.Session.Metadata.SetMetadata("gcs", stringBuilder.ToString());
    }

    internal const string InitialSaveTitle = "InitialSave";
    /// <summary>
    /// Message type numbers passed to the receiver's subscription in DoStart.
    /// </summary>
    private static readonly short[] SubscribedMessages =
    {
      8193,
      8194,
      8195,
      8196
    };
    /// <summary>
    /// Download requests received since the last batch of responses. A positive value is what lets
    /// RespondToGameDownloadRequests do any work.
    /// </summary>
    private int numberOfClientDownloadGameRequests;
  }
}
