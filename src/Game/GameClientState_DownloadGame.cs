/*
 * Downloads the game from the game server on a client and stores it locally before posting the
 * start-game state; a hosting peer posts that state at once, since it already holds the game.
 * Begin takes a sender and a receiver from the networking service and subscribes the receiver to
 * two message ids, End releases both, and DoRun uses them in between, so Begin must run first.
 * DoRun is a coroutine: it sends one request, polls for the reply once per frame, and records the
 * reply's hot-join status in session metadata for the playing state to read. It then writes the
 * descriptor, sandbox and AI bytes into the initial storage container.
 */
using System;
using System.Collections;
using System.IO;
using Cyrotor.Framework;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Session;
using Cyrotor.Framework.Storage;
using Cyrotor.Mercury.Session;

namespace Cyrotor.Mercury.Game
{
    /// <summary>
    /// This state downloads a game from the host and then moves on to <see cref="GameClientState_StartGame"/>.
    /// </summary>
    internal class GameClientState_DownloadGame : GameClientState
    {
        #region Attributes

        // A message sender/receiver that can be used for a download session.
        private IMessageSender messageSender;
        /// <summary>
        /// Polled once per frame by DoRun; released and set to null in End.
        /// </summary>
        private IMessageReceiver messageReceiver;
        /// <summary>
        /// Kept so End can hand both controllers back to the service that created them; it is null
        /// before Begin and after End.
        /// </summary>
        private INetworkingService networkingService;

        #endregion Attributes

        #region Constructor

        public GameClientState_DownloadGame(GameClient gameClient) : base(gameClient)
        {
        }

        #endregion Constructor

        #region Methods

        public override void Begin(params object[] parameters)
        {
            base.Begin(parameters);

            // Get a message sender/receiver from networking service.
            this.networkingService = Services.GetService<INetworkingService>();
            this.messageSender = networkingService.CreateMessageSender();
            this.messageReceiver = networkingService.CreateMessageReceiver();

            // Register for the messages we will receive.
            this.messageReceiver.SubscribeToMessages(new short[] { 12290, 12291 });
        }

        /// <summary>
        /// The null checks make End skip controllers that were never created or were already
        /// released, so a second call, or a call without Begin, does nothing.
        /// </summary>
        public override void End(bool abort)
        {
            base.End(abort);

            // Clean up networking service's message sender/receiver allocated for this session.
            if (this.networkingService != null)
            {
                if (this.messageSender != null)
                {
                    this.networkingService.ReleaseMessageController(this.messageSender);
                    this.messageSender = null;
                }

                if (this.messageReceiver != null)
                {
                    this.networkingService.ReleaseMessageController(this.messageReceiver);
                    this.messageReceiver = null;
                }

                this.networkingService = null;
            }
        }

        protected override IEnumerator DoRun(params object[] parameters)
        {
            yield return base.DoRun();

            // The host already holds the game, there is nothing to download.
            if (this.GameClient.Session.IsHosting == true)
            {
                // Start the game!
                this.GameClient.PostStateChange(typeof(GameClientState_StartGame));
            }
            else
            {
                // Check for GameServerIdentifier to ensure a connection is successfully established.
                if (this.GameClient.Session.GameServerIdentifier == NetworkIdentifier.Zero)
                {
                    // A zero server identifier means there is no usable connection, so the state
                    // reports a disconnect with a localized error key and stops before any request
                    // is sent.
                    Diagnostics.LogError("Game server identifier is not valid (Zero).");
                    this.GameClient.PostStateChange(typeof(GameClientState_DisconnectedFromServer), "%GameClientError.InvalidGameServerIdentifier");
                    yield break;
                }

                // Retrieve the game server network identifier from the session.
                NetworkIdentifier recipient = this.GameClient.Session.GameServerIdentifier;

                // Start download game process.
                Message message = new GameClientDownloadGameMessage();
                messageSender.SendMessage(message, recipient);

                // Receive the response from the server.
                GameServerDownloadGameResponseMessage downloadGameResponseMessage = null;

                // Reads at most one message per frame and passes over any other message type; the
                // loop ends only once a response message has arrived.
                while (true)
                {
                    Message receivedMessage = null;
                    if (this.messageReceiver.TryReceiveMessage(out receivedMessage) == true)
                    {
                        switch (receivedMessage)
                        {
                            // The acknowledgement carries nothing this state needs, so it is
                            // consumed and the loop keeps waiting for the response.
                            case GameServerDownloadGameAcknowledgeMessage acknowledgeMessage:
                                break;

                            case GameServerDownloadGameResponseMessage responseMessage:
                                downloadGameResponseMessage = responseMessage;
                                // Stored so the playing state can pass the hot-join flag into the
                                // sandbox's PlayerJoined instruction.
                                this.GameClient.Session.Metadata.SetMetadata("HotJoin", responseMessage.HotJoinStatus);
                                break;
                        }


                        if (downloadGameResponseMessage != null)
                        {
                            // Download complete.
                            break;
                        }
                    }

                    yield return null;
                }

                // Write the download to our local storage.
                IGameSerializationService gameSerializationService = Services.GetService<IGameSerializationService>();
                StorageContainerInfo info = Services.GetService<IGameContainerService>().GetInitialStorageContainerInfo();

                IStorageContainerWriteHandle handle = null;
                try
                {
                    // The open is awaited synchronously, so the coroutine does not go on until the
                    // container is ready.
                    AsyncOperation<StorageContainerWriteHandle> handleTask = info.OpenStorageContainerWrite();
                    handleTask.WaitForCompletion();
                    handle = handleTask.Result;

                    GameSaveDescriptor descriptor = null;
                    GameSaveMetadata gameSaveMetadata = null;

                    // The descriptor is parsed from the response bytes in the serialization format
                    // that was sent, bound to the container being written and published to the
                    // serialization service. Metadata built from it with the sent content version
                    // is saved to the handle before the content bytes are written.
                    using (MemoryStream descriptorStream = new MemoryStream(downloadGameResponseMessage.DescriptorBytes))
                    {
                        descriptor = SaveHelper.LoadGameSaveDescriptor(descriptorStream, downloadGameResponseMessage.SerializationFormat);
                        descriptor.StorageContainerInfo = info;

                        gameSerializationService.GameSaveDescriptor = descriptor;

                        gameSaveMetadata = new GameSaveMetadata(descriptor, downloadGameResponseMessage.GameSaveContainerContentVersion, downloadGameResponseMessage.SerializationFormat);
                        gameSaveMetadata.Save(handle);
                    }

                    SaveHelper.WriteBytesToStorageContainerContent(handle, gameSaveMetadata, downloadGameResponseMessage.DescriptorBytes, downloadGameResponseMessage.SandboxBytes, downloadGameResponseMessage.AIBytes);

                    // Closing commits the written content, and it is reached only if every write
                    // above succeeded.
                    info.CloseStorageContainer(handle).WaitForCompletion();
                }
                catch (Exception exception)
                {
                    // The handle is still null if opening the container threw, and then there is
                    // nothing to abort.
                    if (handle != null)
                    {
                        info.AbortStorageContainer(handle).WaitForCompletion();
                    }

                    Diagnostics.LogException(exception);
                    // After logging, the exception propagates out of the coroutine, so the
                    // start-game state below is not posted.
                    throw exception;
                }

                this.GameClient.PostStateChange(typeof(GameClientState_StartGame));
            }
        }
        #endregion Methods
    }
}
