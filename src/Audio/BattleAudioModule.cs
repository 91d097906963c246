/*
 * Drives battle music from the battle the player is focused on. Audio events from the module
 * service focus, refocus or unfocus a battle, and the module subscribes to that battle's
 * ActionExecuted event so every executed action recomputes the audio state. The battle status is
 * mapped to an index into the serialized switch array, and the playing empire picks one of two
 * audio states; both are cached, so they are pushed to the audio service only when they change or
 * when a focus change forces them. The battle playlist is started on focus. It is stopped on
 * unfocus, unless the battle has already ended, in which case the music marker at the end of the
 * outro stops it.
 */
namespace Cyrotor.Mercury.Audio
{
	using Data.Simulation;
	using Framework;
	using Interop;
	using Presentation;
	using System;
	using System.Collections;
	using UnityEngine;
	using Wwise.Audio;

	public class BattleAudioModule : AudioModule
	{
		/// <summary>
		/// Values index battleStateSwitches directly, so the serialized array must list its
		/// switches in this order; None means no switch is set.
		/// </summary>
		private static class AudioBattleState
		{
			public const int None = -1;

			public const int Confirmation = 0;
			public const int Deployment = 1;
			public const int Round1 = 2;
			public const int Round2 = 3;
			public const int Round3 = 4;
			public const int Victory = 5;
			public const int Defeat = 6;

			public const int Count = Defeat + 1;

			public static int GetFromBattle(PresentationBattle battle)
			{
				switch (battle.CurrentBattleState)
				{
				case PresentationBattleStatus.Invalid:
				case PresentationBattleStatus.Started:
				case PresentationBattleStatus.Sieging:
				case PresentationBattleStatus.WaitForTurnBegin:
					return None;
				case PresentationBattleStatus.WaitingConfirmation:
					return AudioBattleState.Confirmation;
				case PresentationBattleStatus.DeployingParticipants:
				case PresentationBattleStatus.Deployment:
				case PresentationBattleStatus.DeploymentAcknowledge:
					return AudioBattleState.Deployment;
				case PresentationBattleStatus.ContenderRound:
					// Rounds cycle through three slots: CurrentRound 0 gives Round1, 1 gives
					// Round2, 2 gives Round3, and 3 gives Round1 again. Only a negative round
					// falls outside, for example -1 gives 2 + (-1) = 1, which falls back to
					// Round1.
					int round = AudioBattleState.Round1 + (battle.CurrentRound % 3);
					if (round < AudioBattleState.Round1 || round > AudioBattleState.Round3)
					{
						Diagnostics.LogWarning($"Battle round {battle.CurrentRound} is not handled by the battle audio module; Falling back on Round1.");
						round = AudioBattleState.Round1;
					}
					return round;
				case PresentationBattleStatus.ResultAcknowledge:
				case PresentationBattleStatus.Finished:
				case PresentationBattleStatus.Destroyed:

					// Role of the local empire; None means it is only watching.
					BattleGroupRoleType playerBattleRole = battle.GetRoleFor(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
					// A finished battle with no victory type always maps to Defeat, whatever the
					// local role.
					if (battle.VictoryType != BattleVictoryType.None)
					{
						if (playerBattleRole != BattleGroupRoleType.None)
						{
							// Player participated in battle
							if (battle.WinnerGroupRole != playerBattleRole)
								return Defeat;
							else
								return Victory;
						}
						else
						{
							// Player did not participate in battle
							return Victory;
						}
					}
					else
					{
						return Defeat;
					}

				default:
					// Any status not listed above throws.
					throw new ArgumentOutOfRangeException();
				}
			}
		}

		private const string BattleOutroEndMarkerLabel = "BattleOutroEnd";

		[SerializeField] // set by unity inspector.
		private AudioSwitchHandleReference[] battleStateSwitches;

		[SerializeField] // set by unity inspector.
		private AudioStateHandleReference localEmpireTurnState;

		[SerializeField] // set by unity inspector.
		private AudioStateHandleReference otherEmpireTurnState;

		private IAudioService audioService;
		private IAudioModulesService audioModuleService;
		private IMusicService musicService;
		private PresentationBattle battle;
		/// <summary>
		/// Cached last-applied values, compared against on each update.
		/// </summary>
		private int audioBattleState = BattleAudioModule.AudioBattleState.None;
		private bool localEmpireTurn = false;

		protected override IEnumerator Load(IAudioService audioService)
		{
			this.audioService = audioService;
			this.audioModuleService = Services.GetService<IAudioModulesService>();
			this.musicService = Services.GetService<IMusicService>();
			// Unsubscribed in Release.
			this.musicService.MarkerReached += IMusicService_MarkerReached;

			for (int i = 0; i < this.battleStateSwitches.Length; i++)
			{
			}
             
			yield break;
		}

		protected override void Release()
		{
			if (this.battle != null)
			{
				this.battle.ActionExecuted -= this.Battle_ActionExecuted;
				this.battle = null;
			}
			this.musicService.MarkerReached -= IMusicService_MarkerReached;
			this.musicService = null;
			this.audioModuleService = null;
			this.audioService = null;
		}

		protected override void ProcessAudioEvent(StaticString audioEventName, object[] args)
		{
			base.ProcessAudioEvent(audioEventName, args);

			// Each event carries the battle, if any, as args[0].
			if(audioEventName == AudioEvents.BattleFocused)
			{
				OnBattleFocused((PresentationBattle)args[0]);
			}
			else if(audioEventName == AudioEvents.BattleChangedFocus)
			{
				OnBattleChangedFocus((PresentationBattle)args[0]);
			}
			else if(audioEventName == AudioEvents.BattleUnfocused)
			{
				OnBattleUnfocused();
			}
		}

		private void OnBattleFocused(PresentationBattle battle)
		{
			this.battle = battle;
			this.battle.ActionExecuted += this.Battle_ActionExecuted;

			// Forcing the update pushes the switch and state even when the cached values happen to
			// match, since those values may have come from a previously focused battle.
			this.UpdateAudioBattle(forceUpdate: true);
            
			// The playlist starts after the switch and state for this battle have been set.
			this.audioModuleService.SendAudioEvent(AudioEvents.PlayBattlePlaylist);
		}

		private void OnBattleChangedFocus(PresentationBattle battle)
		{
			// Expects a battle to be focused already; the handler moves from the old battle to the
			// new one.
			this.battle.ActionExecuted -= this.Battle_ActionExecuted;
			this.battle = battle;
			this.battle.ActionExecuted += this.Battle_ActionExecuted;

			this.UpdateAudioBattle(forceUpdate: true);
		}

		private void OnBattleUnfocused()
		{
			// In Victory or Defeat the playlist keeps running and IMusicService_MarkerReached
			// stops it once the outro ends.
			switch(this.audioBattleState)
			{
			case AudioBattleState.Victory:
			case AudioBattleState.Defeat:
				// Battle ended while being focused ; Wait for end of outro before stopping playlist to resume main menu playlist.
				break;
			default:
				this.audioModuleService.SendAudioEvent(AudioEvents.StopBattlePlaylist);
				break;
			}					
                        
			this.battle.ActionExecuted -= this.Battle_ActionExecuted;
			this.battle = null;
		}

		private void UpdateAudioBattle(bool forceUpdate = false)
		{
			// Battle State
			{
				int audioBattleState = AudioBattleState.GetFromBattle(this.battle);
				if (this.audioBattleState != audioBattleState || forceUpdate)
				{
					// A None state still updates the cache, but it leaves whatever switch was set
					// before.
					if (audioBattleState != AudioBattleState.None)
					{
						this.audioService.Set2DSwitch(this.battleStateSwitches[audioBattleState].Value);
					}
					// The cache is written even for None, so a later return to the same earlier
					// state is seen as a change.
					this.audioBattleState = audioBattleState;
				}
			}

			// Local Empire Turn
			{
				// Compares the battle's current playing empire with the local empire from the game
				// snapshot.
				bool localEmpireTurn = this.battle.CurrentPlayingEmpireIndex == Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
				if (this.localEmpireTurn != localEmpireTurn || forceUpdate)
				{
					this.audioService.SetState((localEmpireTurn == true) ? this.localEmpireTurnState.Value : this.otherEmpireTurnState.Value);
					this.localEmpireTurn = localEmpireTurn;
				}
			}
		}

		private void Battle_ActionExecuted(PresentationBattle battle)
		{
			this.UpdateAudioBattle();
		}

		private void IMusicService_MarkerReached(MusicLayer musicLayer, string markerLabel)
		{
			// audioBattleState is not reset on unfocus, so this still sees Victory or Defeat after
			// the battle has been unfocused.
			if (markerLabel == BattleOutroEndMarkerLabel)
			{
				switch (this.audioBattleState)
				{
				case AudioBattleState.Victory:
				case AudioBattleState.Defeat:
					// Battle ended (outro) ; End of Battle Playlist
					this.audioModuleService.SendAudioEvent(AudioEvents.StopBattlePlaylist);
					break;
				}
			}			
		}
	}
}
