using System;
using System.Linq;
using System.Reflection;
using Cyrotor.Framework;
using Cyrotor.Framework.Networking;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using UnityEngine;
using InGame = Mercury.Tests.Presentation.InGame;

namespace Mercury.Tests.Session
{
	/// <summary>
	/// The simulation's part in a game that a test takes in game, played each frame by an object of the scene (the game's
	/// shutdown drops it): once the sandbox starts (its
	/// snapshots anew) it fills them with the game snapshot given (<see cref="InGame.Present"/>); it presents each snapshot
	/// that the client starts (blank, its arrays allocated), answers the requests posted to the sandbox (with blank, allocated answers: no world is made
	/// up), and presents its sandbox snapshot again once told that the presentation has started, as its turn begins.
	/// </summary>
	internal sealed class PlayedSimulation : MonoBehaviour
	{
		private GameSnapshot.Data data;

		private INetworkingService networkingService;

		private IMessageReceiver sandboxReceiver;

		private GameSnapshot presented;

		/// <summary>
		/// Plays the simulation from now on, with that game snapshot for the games that start (in place of the one played so
		/// far).
		/// </summary>
		public static void Play(GameSnapshot.Data data)
		{
			PlayedSimulation simulation = UnityEngine.Object.FindObjectOfType<PlayedSimulation>() ?? new GameObject("Simulation").AddComponent<PlayedSimulation>();
			simulation.data = data;
			simulation.presented = null;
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
				InGame.Present(this.data);
				this.presented = Snapshots.GameSnapshot;
			}

			foreach (FieldInfo field in typeof(Snapshots).GetFields(BindingFlags.Static | BindingFlags.Public))
			{
				if (field.GetValue(null) is Snapshot snapshot && snapshot.IsActive && !snapshot.HasBeenRefreshedSinceStarted)
				{
					object presentationData = field.FieldType.GetProperty("PresentationData").GetValue(snapshot);
					InGame.AllocateArrays(presentationData);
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
				InGame.AllocateArrays(ticket.Billet);
				ticket.Complete();
			}

			while (this.sandboxReceiver.TryReceiveMessage(out Message message))
			{
				if (message is SandboxControlMessage control && control.Instruction is PresentationStartedInstruction)
				{
					Snapshots.SandboxSnapshot.SetPresentationData(Snapshots.SandboxSnapshot.PresentationData);
				}
			}
		}

		private void OnDestroy()
		{
			this.networkingService.ReleaseMessageController(this.sandboxReceiver);
		}
	}
}
