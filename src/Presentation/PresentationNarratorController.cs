/*
 * Chooses and plays narrator voice lines, turning gameplay notifications, camera sequences, civic
 * votes and map entries into audio handles looked up in tables that DoStart builds once from the
 * databases. Map entries arrive through the narrator and game snapshot change events and are
 * copied into a reusable buffer. OnUpdate plays one entry whose tile is on screen, posts an
 * acknowledge order, and waits for that order's ticket before reading another. Every play request
 * goes through PlayAudioEvent, which lets a higher priority interrupt a running sentence, and
 * DoShutdown undoes the subscriptions made in DoStart.
 */
namespace Cyrotor.Mercury.Presentation
{
	using Cyrotor;
	using Cyrotor.Framework;
	using Cyrotor.Graphics;
	using Cyrotor.Mercury.Audio;
	using Cyrotor.Mercury.Data.Simulation;
	using Cyrotor.Mercury.Data;
	using Cyrotor.Mercury.Game;
	using Cyrotor.Mercury.Interop;
	using Cyrotor.Mercury.Sandbox;
	using Cyrotor.Mercury.UI.Helpers;
	using Cyrotor.UI;
	using Cyrotor.UI.Events;
	using Cyrotor.UI.Renderers;
	using Cyrotor.Wwise.Audio;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using static Cyrotor.Mercury.Application;
	using Cyrotor.Mercury.UI;

	public class PresentationNarratorController : PresentationController
	{
		/// <summary>
		/// Ordered by integer value: PlayAudioEvent lets a request cut into a running sentence only
		/// when its value is strictly greater, so Deed outranks all the others and Map outranks
		/// none.
		/// </summary>
		public enum Priority
		{
			Map = 0,
			Notification = 1,
			Cinematic = 2,
			Deed = 3,
		}

		/// <summary>
		/// Stays -1 until the first game snapshot change, so acknowledge orders posted before then
		/// carry -1 as their empire index.
		/// </summary>
		private int localEmpireIndex = -1;


		/// <summary>
		/// While true, OnUpdate reads no map sentences. DoStart resets it to false.
		/// </summary>
		internal bool IntrusiveIsDisplayed;

		private IDatabase<NarratorNotificationDefinition> sentences;
		/// <summary>
		/// Indexed by the integer value of NarratorEntryType, and by entry name within each type.
		/// </summary>
		private Dictionary<StaticString, AudioEventHandleReference>[] entryDictionaries;
 		private IAudioNarratorService narratorService;
		/// <summary>
		/// Indexed by the integer value of NarratorCameraSequenceEntryType, and by entry name
		/// within each type.
		/// </summary>
		private Dictionary<StaticString, AudioEventHandleReference>[] cameraSequenceEntryDictionaries;
		private CameraGraphicService cameraGraphicService;
		private IGameplaySettingsService gameplaySettingsService;

		/// <summary>
		/// Reusable buffer that only grows. Only the first numberOfMapSentences slots hold current
		/// entries.
		/// </summary>
		private NarratorMapEntry[] mapSentencesToRead;
		private int numberOfMapSentences;
		private IAudioNarratorService audioNarratorService;
		private bool narratorDeactivatedByScenario;
		private Dictionary<StaticString, NarratorCivicDefinition> civicDictionary;

		private IDatabase<SimpleNarratorMapDefinition> mapSentences;
		private IDatabase<SimpleNarratorMapDefinition> simpleMapDefinitions;
		private IDatabase<InfrastructureBuiltNarratorDefinition> infrastructureBuiltDefinitions;
		/// <summary>
		/// Keyed first by table name, then by element key.
		/// </summary>
		private Dictionary<StaticString, Dictionary<StaticString, AudioEventHandleReference>> mapDefinitionTables;
		private Dictionary<StaticString, AudioEventHandleReference> infrastructuresBuiltDictionaries;

		/// <summary>
		/// Non-null and not done while an acknowledge order is in flight. OnUpdate waits on it so
		/// that an entry is not read twice before the sandbox records it.
		/// </summary>
		PostOrderTicket acknowledgeNarratorSentenceTicket;
		AudioNarratorManager.SentenceState currentAudioState;
		private Priority currentAudioPriority;

		/// <summary>
		/// The current sentence is stopped before the handlers are removed, so its state changes
		/// can still hide the subtitle.
		/// </summary>
		public override IEnumerator DoShutdown()
		{
			this.audioNarratorService.StopCurrentSentence();
			this.audioNarratorService.SentenceLocalizationMarkerReached -= this.OnSentenceLocalizationMarkerReached;
			this.audioNarratorService.SentenceStateChange -= this.OnSentenceStateChanged;
			Snapshots.NarratorSnapshot.PresentationDataChanged -= this.OnNarratorMapEntriesUpdated;
			Snapshots.GameSnapshot.PresentationDataChanged -= this.GameSnapshot_PresentationDataChanged;
			this.OnPresentationControllerShutdown();
			yield break;
		}

		/// <summary>
		/// The first yield defers all setup by one frame. Every lookup table is filled before the
		/// snapshot and audio events are subscribed, because those handlers and OnUpdate read the
		/// tables.
		/// </summary>
		public override IEnumerator DoStart()
		{
			yield return null;
			this.OnPresentationControllerStarting();
			NarratorCivicDefinition[] narratorCivicDefinitions = Databases.GetDatabase<NarratorCivicDefinition>(false).GetValues();
			this.civicDictionary = new Dictionary<StaticString, NarratorCivicDefinition>();
			for (int i = 0; i < narratorCivicDefinitions.Length; i++)
			{
				NarratorCivicDefinition def = narratorCivicDefinitions[i];
				StaticString key = new StaticString(def.CivicName);
				// When several definitions share a civic name, the first one read is kept and the
				// rest are ignored. The same first-wins rule applies to every table built below.
				if (!this.civicDictionary.ContainsKey(key))
				{
					this.civicDictionary.Add(key, def);
				}
			}

			this.sentences = Databases.GetDatabase<NarratorNotificationDefinition>(false);
			NarratorNotificationDefinition[]  values = this.sentences.GetValues();
		
			this.mapSentencesToRead = new NarratorMapEntry[1];
			
			// The array holds one dictionary per narrator entry type. Each definition's
			// NarratorEntryType must cast to 0 through 10, or the indexing below throws.
			int numberOfNarratorSentences = 11;
			this.entryDictionaries = new Dictionary<StaticString, AudioEventHandleReference>[numberOfNarratorSentences];
			for (int l = 0; l < numberOfNarratorSentences; l++)
			{
				this.entryDictionaries[l] = new Dictionary<StaticString, AudioEventHandleReference>();
			}

			for (int j = 0; j < values.Length; j++)
			{
				NarratorNotificationDefinition narratorNotificationDefinition = values[j];
				Dictionary<StaticString, AudioEventHandleReference> entriesByName = this.entryDictionaries[(int)narratorNotificationDefinition.NarratorEntryType];
				for (int k = 0; k < narratorNotificationDefinition.Entries.Length; k++)
				{
					NarratorEntry narratorEntry = narratorNotificationDefinition.Entries[k];
					StaticString key = new StaticString(narratorEntry.Name);
					if (!entriesByName.ContainsKey(key))
					{
						entriesByName.Add(key, narratorEntry.AudioEventHandleReference);
					}
				}
			}

			this.simpleMapDefinitions = Databases.GetDatabase<SimpleNarratorMapDefinition>(false);

			// Several table definitions may share a name. Their elements are merged into one inner
			// dictionary, and the first key read wins.
			NarratorMapDefinitionTable[]  narratorMapDefinitionTables = Databases.GetDatabase<NarratorMapDefinitionTable>(false).GetValues();
			
			this.mapDefinitionTables = new Dictionary<StaticString, Dictionary<StaticString, AudioEventHandleReference>>();
			for (int tableIndex = 0; tableIndex < narratorMapDefinitionTables.Length; tableIndex++)
			{
				NarratorMapDefinitionTable table = narratorMapDefinitionTables[tableIndex];
				if (!this.mapDefinitionTables.ContainsKey(table.Name))
				{
					this.mapDefinitionTables.Add(table.Name, new Dictionary<StaticString, AudioEventHandleReference>());
				}
				Dictionary<StaticString, AudioEventHandleReference> elementReferenceDictionary = this.mapDefinitionTables[table.Name];
				for (int elementIndex = 0; elementIndex < table.Definitions.Length; elementIndex++)
				{
					NarratorMapDefinitionTableElement narratorNotificationTableElement = table.Definitions[elementIndex];
					StaticString key = new StaticString(narratorNotificationTableElement.Key);
					if (!elementReferenceDictionary.ContainsKey(key))
					{
						elementReferenceDictionary.Add(key, narratorNotificationTableElement.AudioEventHandleReference);
					}
				}
			}

			NarratorCameraSequenceDefinition[] narratorCameraSequenceDefinitions = Databases.GetDatabase<NarratorCameraSequenceDefinition>(false).GetValues();
			// Same layout as entryDictionaries, with 4 slots, so camera sequence entry types must
			// cast to 0 through 3.
			numberOfNarratorSentences = 4;
			this.cameraSequenceEntryDictionaries = new Dictionary<StaticString, AudioEventHandleReference>[numberOfNarratorSentences];
			for (int l = 0; l < numberOfNarratorSentences; l++)
			{
				this.cameraSequenceEntryDictionaries[l] = new Dictionary<StaticString, AudioEventHandleReference>();
			}
			for (int j = 0; j < narratorCameraSequenceDefinitions.Length; j++)
			{
				NarratorCameraSequenceDefinition narratorCameraSequenceDefinition = narratorCameraSequenceDefinitions[j];
				Dictionary<StaticString, AudioEventHandleReference> entriesByName = this.cameraSequenceEntryDictionaries[(int)narratorCameraSequenceDefinition.NarratorCameraSequenceEntryType];
				for (int k = 0; k < narratorCameraSequenceDefinition.Entries.Length; k++)
				{
					NarratorEntry narratorEntry = narratorCameraSequenceDefinition.Entries[k];
					StaticString key = new StaticString(narratorEntry.Name);
					if (!entriesByName.ContainsKey(key))
					{
						entriesByName.Add(key, narratorEntry.AudioEventHandleReference);
					}
				}
			}
			InfrastructureBuiltNarratorDefinition[] infrastructureBuiltNarratorDefinitions = Databases.GetDatabase<InfrastructureBuiltNarratorDefinition>(false).GetValues();
			this.infrastructuresBuiltDictionaries = new Dictionary<StaticString, AudioEventHandleReference>();
			for (int i = 0; i < infrastructureBuiltNarratorDefinitions.Length; i++)
			{
				InfrastructureBuiltNarratorDefinition def = infrastructureBuiltNarratorDefinitions[i];
				// Keyed by the improvement's element name. OnUpdate falls back to this table when
				// a map table lacks a key.
				StaticString key = new StaticString(def.ImprovementDefinition.ElementName);
				if (!this.infrastructuresBuiltDictionaries.ContainsKey(key))
				{
					this.infrastructuresBuiltDictionaries.Add(key, def.AudioEventHandleReference);
				}
			}

			this.acknowledgeNarratorSentenceTicket = null;
			this.IntrusiveIsDisplayed = false;
			Snapshots.NarratorSnapshot.PresentationDataChanged += this.OnNarratorMapEntriesUpdated;
			Snapshots.GameSnapshot.PresentationDataChanged += this.GameSnapshot_PresentationDataChanged;
			Presentation.PresentationNarratorController = this;
			IGameScenarioService service = Services.GetService<IGameScenarioService>();
			// A scenario can switch the narrator off only when a scenario definition is present.
			// The press command-line flag below forces it off either way.
			if (service != null && service.GameScenarioDefinition)
			{
				this.narratorDeactivatedByScenario = !service.GameScenarioDefinition.ActivateNarrator;
			}
			if (CommandLineArguments.Press)
			{
				this.narratorDeactivatedByScenario = true;
			}
			this.audioNarratorService = Services.GetService<IAudioNarratorService>();
			this.audioNarratorService.SentenceStateChange += this.OnSentenceStateChanged;
			this.audioNarratorService.SentenceLocalizationMarkerReached += this.OnSentenceLocalizationMarkerReached;
			
			this.cameraGraphicService = RenderContextAccess.GetInstance<CameraGraphicService>(0);
			this.gameplaySettingsService = Services.GetService<IGameplaySettingsService>();

			this.OnPresentationControllerStarted();
		}

		public void TryReadNarratorSentence(NarratorData narratorData)
		{
			// The player setting and the scenario or press switch both gate each entry point,
			// including OnUpdate.
			if (!this.gameplaySettingsService.ActivateNarrator || this.narratorDeactivatedByScenario)
			{
				return;
			}
			AudioEventHandleReference audioEventHandleReference;

			// A name with no entry for its type plays nothing. The entry type's integer value must
			// be within 0 to 10, or the array indexing throws.
			if (this.entryDictionaries[(int)narratorData.EntryType].TryGetValue(narratorData.Name, out audioEventHandleReference))
			{
				// A first deed plays at Deed priority and can cut into any other sentence. Other
				// notifications use Notification priority.
				if (narratorData.EntryType == NarratorEntryType.FirstDeed)
				{
					this.PlayAudioEvent(audioEventHandleReference.Value, PresentationNarratorController.Priority.Deed);
					return;

				}
				this.PlayAudioEvent(audioEventHandleReference.Value, PresentationNarratorController.Priority.Notification);

			}
		}

		public void TryReadCameraSequenceNarratorSentence(CameraSequenceNarratorData narratorData)
		{
			if (!this.gameplaySettingsService.ActivateNarrator || this.narratorDeactivatedByScenario)
			{
				return;
			}
			// Tragedy sequences are never narrated, even when the table has an entry for them.
			if (narratorData.EntryType == NarratorCameraSequenceEntryType.Tragedy)
			{
				return;
			}
			AudioEventHandleReference audioEventHandleReference;
			Dictionary<StaticString, AudioEventHandleReference> entriesByName = this.cameraSequenceEntryDictionaries[(int)narratorData.EntryType];
			if (entriesByName != null && entriesByName.TryGetValue(narratorData.Name, out audioEventHandleReference))
			{
				this.PlayAudioEvent(audioEventHandleReference.Value, PresentationNarratorController.Priority.Cinematic);
			}
		}

		public void TryReadCivicVotedSentence(StaticString civicName, int choiceIndex)
		{
			if (!this.gameplaySettingsService.ActivateNarrator || this.narratorDeactivatedByScenario)
			{
				return;
			}
			NarratorCivicDefinition narratorCivicDefinition;
			if (!this.civicDictionary.TryGetValue(civicName, out narratorCivicDefinition))
			{
				return;
			}
			// choiceIndex must be a valid index into Choices. A slot with a null handle plays
			// nothing.
			AudioEventHandleReference audioEventHandleReference = narratorCivicDefinition.Choices[choiceIndex];
			if (audioEventHandleReference.Value == null)
			{
				return;
			}
			// A civic vote line plays at Map priority, the lowest, so it never interrupts a
			// running sentence.
			this.PlayAudioEvent(audioEventHandleReference.Value, PresentationNarratorController.Priority.Map);
		}

		public void TryReadSimpleNarratorSentence(StaticString narratorSentenceName)
		{
			if (!this.gameplaySettingsService.ActivateNarrator || this.narratorDeactivatedByScenario)
			{
				return;
			}
			SimpleNarratorMapDefinition simpleNarratorMapDefinition = null;
			if (this.simpleMapDefinitions.TryGetValue(narratorSentenceName, out simpleNarratorMapDefinition))
			{
				// Simple sentences requested directly play at Cinematic priority. The same
				// definitions read from map entries in OnUpdate use Map priority.
				this.PlayAudioEvent(simpleNarratorMapDefinition.AudioEventHandleReference.Value, PresentationNarratorController.Priority.Cinematic);
			}
		}

		public void StopAudio()
		{
			this.audioNarratorService.StopCurrentSentence();
		}

		internal override void OnUpdate()
		{
			if (!this.gameplaySettingsService.ActivateNarrator || this.narratorDeactivatedByScenario)
			{
				return;
			}
			if (!Presentation.PresentationStartupController.IsGameStarted)
			{
				return;
			}
			// At most one map entry is handled per acknowledgement round. Nothing is read until
			// the previous order's ticket reports done.
			if (this.acknowledgeNarratorSentenceTicket != null && !this.acknowledgeNarratorSentenceTicket.IsDone)
			{
				return;
			}
			if (this.IntrusiveIsDisplayed)
			{
				return;
			}
			// The scan runs from the last buffered entry backwards and stops at the first visible
			// one. Entries whose tiles are off screen stay buffered for later frames.
			for (int i = this.numberOfMapSentences - 1; i >= 0; i--)
			{
				ref NarratorMapEntry mapSentenceData = ref this.mapSentencesToRead[i];
				if(this.PositionIsVisible(mapSentenceData.TileIndex))
				{
					// An entry without a table name is looked up among the simple definitions.
					// Otherwise the entry's key is looked up in the named table, and then among
					// the built infrastructures.
					if (StaticString.IsNullOrEmpty(mapSentenceData.TableElementName))
					{
						SimpleNarratorMapDefinition simpleNarratorMapDefinition;
						if (this.simpleMapDefinitions.TryGetValue(mapSentenceData.Key, out simpleNarratorMapDefinition))
						{
							this.PlayAudioEvent(simpleNarratorMapDefinition.AudioEventHandleReference.Value, PresentationNarratorController.Priority.Map);
						}
					}
					else
					{
						Dictionary<StaticString, AudioEventHandleReference>tableEntries;
						if (this.mapDefinitionTables.TryGetValue(mapSentenceData.TableElementName, out tableEntries))
						{
							AudioEventHandleReference audioEventHandleReference;
							if (tableEntries.TryGetValue(mapSentenceData.Key, out audioEventHandleReference))
							{
								this.PlayAudioEvent(audioEventHandleReference.Value, PresentationNarratorController.Priority.Map);
							}
							else if (this.infrastructuresBuiltDictionaries.TryGetValue(mapSentenceData.Key, out audioEventHandleReference))
							{
								this.PlayAudioEvent(audioEventHandleReference.Value, PresentationNarratorController.Priority.Map);
							}
						}
					}
					// The order is posted whether or not any sound was found or actually started.
					// A matched line still goes through PlayAudioEvent's priority check.
					OrderAcknowledgeNarratorSentence orderAcknowledgeNarratorSentence = new OrderAcknowledgeNarratorSentence
					{
						Key = mapSentenceData.Key,
						TileIndex = mapSentenceData.TileIndex,
						EmpireIndex = this.localEmpireIndex
					};
					this.acknowledgeNarratorSentenceTicket = SandboxManager.PostAndTrackOrder(orderAcknowledgeNarratorSentence);
					break;
				}
			}
		}

		private void OnSentenceStateChanged(object sender, AudioNarratorSentenceStateChangedEventArgs e)
		{
			this.currentAudioState = e.State;
			// The subtitle is hidden as soon as fading starts, not only at the end.
			if (this.currentAudioState == AudioNarratorManager.SentenceState.Ended || this.currentAudioState == AudioNarratorManager.SentenceState.FadingOut)
			{
				NarratorSubtitleWindow.HideGameSubtitle();
			}
		}

		/// <summary>
		/// Each localization marker reached in the playing sentence replaces the shown subtitle
		/// with that marker's label.
		/// </summary>
		private void OnSentenceLocalizationMarkerReached(object sender, AudioNarratorSentenceLocalizationMarkerReachedEventArgs e)
		{
			NarratorSubtitleWindow.ShowGameSubtitle(e.LocalizationMarkerLabel);
		}

		private void GameSnapshot_PresentationDataChanged()
		{
			// Refreshes the local empire index and then re-copies the map entries, so both stay in
			// step with the game snapshot.
			localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

			this.OnNarratorMapEntriesUpdated();
		}

		private void OnNarratorMapEntriesUpdated()
		{
			this.numberOfMapSentences = Snapshots.NarratorSnapshot.PresentationData.NarratorEntries.Length;
			// The buffer is enlarged only when needed and is never shrunk. numberOfMapSentences
			// alone tells OnUpdate how many slots are current.
			if (this.mapSentencesToRead.Length < this.numberOfMapSentences)
			{
				Array.Resize(ref this.mapSentencesToRead, this.numberOfMapSentences);
			}
			Snapshots.NarratorSnapshot.PresentationData.NarratorEntries.CopyTo(ref this.mapSentencesToRead);
		}

		private bool PositionIsVisible(int tileIndex)
		{
			// Without an enabled UI hierarchy no tile counts as visible, so OnUpdate reads no map
			// entries.
			if(UIHierarchyManager.Instance == null || !UIHierarchyManager.Instance.enabled)
            {
				return false;
            }
			// A negative tile index marks an entry with no map position, and such an entry is
			// always read.
			if(tileIndex < 0)
            {
				return true;
            }

			Vector2 screenPosition = PositioningUtils.ComputeScreenPosition(tileIndex, this.cameraGraphicService.Camera);
			Rect viewRect = UIHierarchyManager.Instance.MainFullscreenView.StandardizedRect;
			// Both bounds are exclusive. For example, with a view width of 1920, x = 1920 or x = 0
			// counts as off screen.
			if (screenPosition.x <= 0f || screenPosition.x >= viewRect.width)
			{
				return false;
			}
			if (screenPosition.y <= 0f || screenPosition.y >= viewRect.height)
			{
				return false;
			}
			return true;
		}

		private void PlayAudioEvent(AudioEventHandle audioHandle, PresentationNarratorController.Priority priority)
		{
			// In these states no sentence blocks a new one, so the new sentence starts and its
			// priority is recorded.
			if (this.currentAudioState == AudioNarratorManager.SentenceState.None || this.currentAudioState == AudioNarratorManager.SentenceState.Ended || this.currentAudioState == AudioNarratorManager.SentenceState.FadingOut || this.currentAudioState == AudioNarratorManager.SentenceState.Skipped)
			{
				this.audioNarratorService.PlaySentence(audioHandle);
				this.currentAudioPriority = priority;
			}
			else if (priority > this.currentAudioPriority)
			{
				this.currentAudioPriority = priority;
				this.audioNarratorService.PlaySentence(audioHandle);
			}
		}
	}
}
