using System;
using System.Linq;
using System.Reflection;
using Cyrotor.Framework;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Storage;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using UnityEngine;
using InGame = Mercury.Tests.Presentation.InGame;

namespace Mercury.Tests.Session
{
	/// <summary>
	/// The simulation's part in a game that a test takes in game, played each frame by an object of the scene (the game's
	/// shutdown drops it): once the sandbox starts (its snapshots anew) it fills them with the game snapshot given
	/// (<see cref="InGame.Present"/>); it presents
	/// each snapshot that the client starts, of the types that it was told if any (with the data that the test put in it),
	/// answers the requests posted to the sandbox (blank answers: no world is made up; a save
	/// is written into its container; a test gives the values of a request's answer: <see cref="Answer"/>), and presents
	/// its sandbox snapshot again once told that the presentation has started, as its turn begins.
	/// </summary>
	internal sealed class PlayedSimulation : MonoBehaviour
	{
		private GameSnapshot.Data data;

		private INetworkingService networkingService;

		private IMessageReceiver sandboxReceiver;

		private GameSnapshot presented;

		private Type[] played;

		private readonly System.Collections.Generic.Dictionary<Type, Action<object>> answers = new System.Collections.Generic.Dictionary<Type, Action<object>>();

		/// <summary>
		/// Plays the simulation from now on, with that game snapshot for the games that start (in place of the one played so
		/// far), presenting the snapshots of those types that the client starts (of every type if none is named).
		/// </summary>
		public static void Play(GameSnapshot.Data data, params Type[] played)
		{
			PlayedSimulation simulation = UnityEngine.Object.FindObjectOfType<PlayedSimulation>() ?? new GameObject("Simulation").AddComponent<PlayedSimulation>();
			simulation.data = data;
			simulation.presented = null;
			simulation.played = played;
			simulation.answers.Clear();
		}

		/// <summary>
		/// From now on (until the next <see cref="Play"/>), answers each request of that type as the simulation computes it:
		/// the answer fills the request (its arrays allocated) before it completes.
		/// </summary>
		public static void Answer<T>(Action<T> answer) where T : Request
		{
			UnityEngine.Object.FindObjectOfType<PlayedSimulation>().answers[typeof(T)] = request => answer((T)request);
		}

		/// <summary>
		/// Stops playing the simulation: what the client starts or asks from now on stays unanswered, for the test to answer.
		/// </summary>
		public static void Stop()
		{
			PlayedSimulation simulation = UnityEngine.Object.FindObjectOfType<PlayedSimulation>();
			if (simulation != null)
			{
				UnityEngine.Object.DestroyImmediate(simulation.gameObject);
			}
		}

		private void Awake()
		{
			this.networkingService = Services.GetService<INetworkingService>();
			this.sandboxReceiver = this.networkingService.CreateMessageReceiver();
		}

		private void Update()
		{
			if (!SandboxManager.IsStarted)
			{
				return;
			}

			if (Snapshots.GameSnapshot != this.presented)
			{
				if (Snapshots.GameSnapshot.PresentationData != this.data)
				{
					InGame.Present(this.data);
				}

				this.presented = Snapshots.GameSnapshot;
			}

			foreach (FieldInfo field in typeof(Snapshots).GetFields(BindingFlags.Static | BindingFlags.Public))
			{
				if (field.GetValue(null) is Snapshot snapshot && snapshot.IsActive && !snapshot.HasBeenRefreshedSinceStarted && (this.played.Length == 0 || Array.IndexOf(this.played, field.FieldType) >= 0))
				{
					object presentationData = field.FieldType.GetProperty("PresentationData").GetValue(snapshot);
					try
					{
						field.FieldType.GetMethod("SetPresentationData").Invoke(snapshot, new[] { presentationData });
					}
					catch (TargetInvocationException exception)
					{
						// A listener that needs a world in this data (sized to the tiles, the territories) cannot take a blank one.
						Console.WriteLine("[Simulation] {0} presented blank: {1}", field.Name, exception.InnerException.Message);
					}
				}
			}

			foreach (PostRequestTicket ticket in SandboxManager.RequestTickets.Where(ticket => !ticket.IsDone).ToArray())
			{
				if (this.answers.TryGetValue(ticket.Billet.GetType(), out Action<object> answer))
				{
					answer(ticket.Billet);
				}

				ticket.Complete();
				if (ticket.Billet is RequestSave save)
				{
					PlayedSimulation.Save(save);
				}
			}

			while (this.sandboxReceiver.TryReceiveMessage(out Message message))
			{
				if (message is SandboxControlMessage control && control.Instruction is PresentationStartedInstruction)
				{
					Snapshots.SandboxSnapshot.SetPresentationData(Snapshots.SandboxSnapshot.PresentationData);
				}
			}
		}

		/// <summary>
		/// Writes the save into its container: the metadata and the descriptor of the game that the sandbox was started
		/// with (a loaded save's, or the session's and the empires' of a new game) at the current turn; the sandbox, which
		/// holds no world here, writes no state of its own.
		/// </summary>
		private static void Save(RequestSave request)
		{
			object startSettings = SandboxManager.StartSettings?.SandboxStartSettings;
			GameSaveDescriptor descriptor = startSettings as GameSaveDescriptor ?? new GameSaveDescriptor();
			if (startSettings is SandboxStartSettings newGame)
			{
				descriptor.GameSaveSessionDescriptor = new GameSaveSessionDescriptor { SessionMode = newGame.SessionMode, MatchmakingLobbyType = newGame.MatchmakingLobbyType, Metadata = newGame.Metadata };
				descriptor.GameSaveSessionSlotDescriptors = newGame.StartingFactionNames.Select((faction, index) => new GameSaveSessionSlotDescriptor { IsAlive = true, ColorIndex = newGame.StartingColors[index], FactionDefinitionName = faction.ToString(), GameDifficulty = newGame.GameDifficultyNames[index].ToString(), EmpireSymbol = newGame.StartingSymbols[index].ToString(), EmpireBannerOrnament = newGame.StartingOrnamentBanner[index].ToString() }).ToArray();
			}

			descriptor.Title = request.StorageContainerInfo.Name;
			descriptor.Version = Cyrotor.Framework.Application.Version;
			descriptor.Turn = Snapshots.GameSnapshot.PresentationData.CurrentTurn;
			descriptor.StorageContainerInfo = request.StorageContainerInfo;
			var metadata = new GameSaveMetadata(descriptor, GameSaveContainerContentVersion.V1, request.SerializationFormat);
			StorageContainerWriteHandle writeHandle = request.StorageContainerInfo.OpenStorageContainerWrite().Result;
			metadata.Save(writeHandle);
			SaveHelper.WriteBytesToStorageContainerContent(writeHandle, metadata, SaveHelper.SerializeGameSaveDescriptor(descriptor), null, null);
			request.StorageContainerInfo.CloseStorageContainer(writeHandle);
			request.SaveOperation.Close(new RequestSave.AsyncResult());
		}

		private void OnDestroy()
		{
			this.networkingService.ReleaseMessageController(this.sandboxReceiver);
		}
	}
}
