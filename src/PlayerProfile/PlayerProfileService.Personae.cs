using System;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Mercury.HttpRequest;
using Cyrotor.Mercury.Persona;

namespace Cyrotor.Mercury.PlayerProfile
{
	/// <summary>
	/// The personae the player can pick (the presets, the custom personae, and those the online
	/// profile lists), the custom personae, and the personae of the session slots.
	/// </summary>
	public partial class PlayerProfileService
	{
		private readonly Dictionary<string, int> remoteStatusPerPersonaPreset = new Dictionary<string, int>();

		private ListOfStruct<AvailablePersona> remotePersonae = new ListOfStruct<AvailablePersona>();

		private GetPersonaeRequest getPersonaeRequest;

		private GetRemotePersonaeRequest getRemotePersonaeRequest;

		public event Action<ResponseState> PersonaeGot;

		public event Action PersonaPresetListingChanged;

		/// <summary>
		/// The index of the custom persona that stands for the player, or -1 when there is none.
		/// </summary>
		public int ChampionPersonaIndex
		{
			get
			{
				int index = Application.Registry.GetValue<int>(Registers.ChampionPersonaIndex, -1);
				PersonaId[] localPersonaeId = this.playerProfileSummary.LocalData.LocalPersonaeId;
				if (index < 0 && localPersonaeId != null)
				{
					// Without a choice, the first custom persona stands for the player.
					index = Array.FindIndex(localPersonaeId, id => id.Allocated);
				}

				return index;
			}
		}

		public int MaximumNumberOfPersonae
		{
			get
			{
				return PlayerProfileService.CustomPersonaeCapacity;
			}
		}

		/// <summary>
		/// Creates a custom persona in the first free place, from the player's shared avatar, and
		/// saves it; false when every place is taken.
		/// </summary>
		public bool TryAddNewCustomPersona()
		{
			PersonaId[] localPersonaeId = this.playerProfileSummary.LocalData.LocalPersonaeId;
			int index = Array.FindIndex(localPersonaeId, id => !id.Allocated);
			if (index < 0 || this.personaService == null)
			{
				return false;
			}

			localPersonaeId[index] = this.personaService.CreatePersona(Application.UserName);
			PersonaSummary personaSummary = default(PersonaSummary);
			this.personaService.FillPersonaSummaryFrom(localPersonaeId[index], ref personaSummary);
			this.playerProfileSummary.SharedData.AvatarSummary.CopyTo(ref personaSummary.AvatarSummary);
			personaSummary.Key = new PersonaSummary.PersonaUniqueKey { Domain = PersonaSummary.PersonaDomain.Local, UniqueIdentifier = index };
			this.personaService.ForcePersonaSummaryTo(localPersonaeId[index], ref personaSummary);
			this.WriteLocalPersona(index, ref personaSummary);
			return true;
		}

		/// <summary>
		/// Makes the custom persona at the index the one that stands for the player.
		/// </summary>
		public void SetChampionPersona(int personaIndex)
		{
			PersonaId[] localPersonaeId = this.playerProfileSummary.LocalData.LocalPersonaeId;
			if (personaIndex < 0 || personaIndex >= localPersonaeId.Length || !localPersonaeId[personaIndex].Allocated)
			{
				return;
			}

			Application.Registry.SetValue<int>(Registers.ChampionPersonaIndex, personaIndex);
			this.SaveLocalPersona(localPersonaeId[personaIndex], personaIndex);
		}

		/// <summary>
		/// Fills the list with the summaries of the custom personae.
		/// </summary>
		public void FillAvailablePersona(ListOfStruct<PersonaSummary> personae)
		{
			PersonaId[] localPersonaeId = this.playerProfileSummary.LocalData.LocalPersonaeId;
			for (int index = 0; index < localPersonaeId.Length; index++)
			{
				if (localPersonaeId[index].Allocated && this.personaService != null)
				{
					PersonaSummary personaSummary = default(PersonaSummary);
					this.personaService.FillPersonaSummaryFrom(localPersonaeId[index], ref personaSummary);
					personaSummary.Key = new PersonaSummary.PersonaUniqueKey { Domain = PersonaSummary.PersonaDomain.Local, UniqueIdentifier = index };
					personae.Add(ref personaSummary);
				}
			}
		}

		/// <summary>
		/// Fills the list with the persona presets, the custom personae and the personae read from
		/// the online profile, each with the reasons it cannot be used.
		/// </summary>
		public void FillAvailablePersona(ListOfStruct<AvailablePersona> availablePersonae, bool fillOnlyUseable = false)
		{
			IDatabase<PersonaPresetDefinition> presetDatabase = Databases.GetDatabase<PersonaPresetDefinition>(false);
			if (presetDatabase != null)
			{
				foreach (PersonaPresetDefinition personaPreset in presetDatabase)
				{
					if (personaPreset.Hidden)
					{
						continue;
					}

					AvailablePersona availablePersona = default(AvailablePersona);
					availablePersona.IsPreset = true;
					availablePersona.Name = personaPreset.Name;
					availablePersona.Flags = personaPreset.Flags;
					availablePersona.FailureFlags = this.GetRemotePersonaFailureFlags(personaPreset);
					if (!DownloadableContentHelper.IsInstalled(this.downloadableContentService, ref personaPreset.DlcPrerequisite))
					{
						availablePersona.FailureFlags |= PersonaElementAvailableFailureFlag.MissingDownload;
					}

					if (this.IsPersonaPresetLocked(personaPreset))
					{
						availablePersona.FailureFlags |= PersonaElementAvailableFailureFlag.Locked;
					}

					if (fillOnlyUseable && availablePersona.FailureFlags != PersonaElementAvailableFailureFlag.None)
					{
						continue;
					}

					PersonaHelper.FillPersonaSummary(personaPreset, ref availablePersona.PersonaSummary);
					availablePersona.PersonaSummary.Key = new PersonaSummary.PersonaUniqueKey { Domain = PersonaSummary.PersonaDomain.Cyrotor, UniqueIdentifier = personaPreset.Key };
					availablePersonae.Add(ref availablePersona);
				}
			}

			PersonaId[] localPersonaeId = this.playerProfileSummary.LocalData.LocalPersonaeId;
			for (int index = 0; index < localPersonaeId.Length; index++)
			{
				if (!localPersonaeId[index].Allocated || this.personaService == null)
				{
					continue;
				}

				AvailablePersona availablePersona = default(AvailablePersona);
				this.personaService.FillPersonaSummaryFrom(localPersonaeId[index], ref availablePersona.PersonaSummary);
				availablePersona.PersonaSummary.Key = new PersonaSummary.PersonaUniqueKey { Domain = PersonaSummary.PersonaDomain.Local, UniqueIdentifier = index };
				availablePersona.Name = new StaticString(availablePersona.PersonaSummary.PersonaContent.Name ?? string.Empty);
				availablePersonae.Add(ref availablePersona);
			}

			for (int index = 0; index < this.remotePersonae.Length; index++)
			{
				AvailablePersona availablePersona = default(AvailablePersona);
				this.remotePersonae.Data[index].CopyTo(ref availablePersona);
				availablePersona.Portrait = this.remotePersonae.Data[index].Portrait;
				if (this.connectionStatus != PlayerProfileConnectionStatus.Connected)
				{
					availablePersona.FailureFlags |= PersonaElementAvailableFailureFlag.Connection;
				}

				if (fillOnlyUseable && availablePersona.FailureFlags != PersonaElementAvailableFailureFlag.None)
				{
					continue;
				}

				availablePersonae.Add(ref availablePersona);
			}
		}

		/// <summary>
		/// Asks the online profile for the personae it lists; the outcome comes through <see cref="PersonaeGot"/>.
		/// </summary>
		public void GetPersonae()
		{
			int userId;
			if (!this.TryGetUserId(out userId))
			{
				this.PersonaeGot?.Invoke(ResponseState.Unauthorized);
				return;
			}

			if (!this.getPersonaeRequest.IsRunning)
			{
				this.getPersonaeRequest.Start(this.httpClient, userId);
			}
		}

		/// <summary>
		/// Why a preset that needs the online profile cannot be used: no connection, or the online
		/// profile does not list it as unlocked.
		/// </summary>
		public PersonaElementAvailableFailureFlag GetRemotePersonaFailureFlags(PersonaPresetDefinition personaPreset)
		{
			PersonaElementAvailableFailureFlag failureFlags = PersonaElementAvailableFailureFlag.None;
			if ((personaPreset.Flags & (PersonaPresetDefinition.PersonaFlags.NeedRemoteConnection | PersonaPresetDefinition.PersonaFlags.NeedRemoteUnlock)) != 0 && this.connectionStatus != PlayerProfileConnectionStatus.Connected)
			{
				failureFlags |= PersonaElementAvailableFailureFlag.Connection;
			}

			if ((personaPreset.Flags & PersonaPresetDefinition.PersonaFlags.NeedRemoteUnlock) != 0)
			{
				int status;
				if (!this.remoteStatusPerPersonaPreset.TryGetValue(personaPreset.Name.ToString(), out status) || (RemotePersonaPresetStatus)status != RemotePersonaPresetStatus.Unlocked)
				{
					failureFlags |= PersonaElementAvailableFailureFlag.Locked;
				}
			}

			return failureFlags;
		}

		/// <summary>
		/// Gives the slots whose last persona was one read from the online profile that persona
		/// again, when the online profile still lists it.
		/// </summary>
		public void InitializeSlotWithInfluencerPersonae()
		{
			Cyrotor.Mercury.Session.Session session = this.GetSession();
			if (session == null)
			{
				return;
			}

			foreach (Cyrotor.Mercury.Session.SessionSlot slot in session)
			{
				string domain = Application.Registry.GetValue<string>(string.Format(Cyrotor.Mercury.Registers.SlotPersonaDomain, slot.Index), string.Empty);
				if (domain != PersonaSummary.PersonaDomain.Influencer.ToString())
				{
					continue;
				}

				long uniqueIdentifier = Application.Registry.GetValue<long>(string.Format(Cyrotor.Mercury.Registers.SlotPersonaUniqueID, slot.Index), -1L);
				for (int index = 0; index < this.remotePersonae.Length; index++)
				{
					ref PersonaSummary personaSummary = ref this.remotePersonae.Data[index].PersonaSummary;
					if (personaSummary.Key.Domain == PersonaSummary.PersonaDomain.Influencer && personaSummary.Key.UniqueIdentifier == uniqueIdentifier)
					{
						session.ChangePersonaForSlot(slot.Index, ref personaSummary);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Fills the list with the personae that can be picked for the slot.
		/// </summary>
		public void FillAvailablePersonaeForSlot(int slotIndex, ref ListOfStruct<AvailablePersona> availablePersonae)
		{
			if (availablePersonae == null)
			{
				availablePersonae = new ListOfStruct<AvailablePersona>();
			}

			this.FillAvailablePersona(availablePersonae, true);
		}

		/// <summary>
		/// The persona a slot gets by default: the useable personae taken in turn by slot index.
		/// </summary>
		public void FillDefaultPersonaFor(int slotIndex, ref PersonaSummary output)
		{
			ListOfStruct<AvailablePersona> availablePersonae = new ListOfStruct<AvailablePersona>();
			this.FillAvailablePersona(availablePersonae, true);
			if (availablePersonae.Length > 0)
			{
				availablePersonae.Data[slotIndex % availablePersonae.Length].PersonaSummary.CopyTo(ref output);
			}
		}

		/// <summary>
		/// Gives the slot the persona, and keeps it as the slot's last persona.
		/// </summary>
		public void SetRemotePersonaForSlot(int slotIndex, ref PersonaSummary personaSummary)
		{
			Application.Registry.SetValue<long>(string.Format(Cyrotor.Mercury.Registers.SlotPersonaUniqueID, slotIndex), personaSummary.Key.UniqueIdentifier);
			Application.Registry.SetValue<PersonaSummary.PersonaDomain>(string.Format(Cyrotor.Mercury.Registers.SlotPersonaDomain, slotIndex), personaSummary.Key.Domain);
			PlayerProfileSummary.LastSlotSummary[] lastSlotSummaries = this.playerProfileSummary.LocalData.LastSlotSummaries;
			int lastSlotIndex = Array.FindIndex(lastSlotSummaries, summary => summary.SlotIndex == slotIndex);
			if (lastSlotIndex < 0)
			{
				lastSlotIndex = lastSlotSummaries.Length;
				Array.Resize(ref this.playerProfileSummary.LocalData.LastSlotSummaries, lastSlotIndex + 1);
			}

			this.playerProfileSummary.LocalData.LastSlotSummaries[lastSlotIndex] = new PlayerProfileSummary.LastSlotSummary { SlotIndex = slotIndex, LastPersonaKey = personaSummary.Key };
			Cyrotor.Mercury.Session.Session session = this.GetSession();
			if (session != null)
			{
				session.ChangePersonaForSlot(slotIndex, ref personaSummary);
				session.Slots.Commit(Cyrotor.Mercury.Session.SessionSlotCommitOptions.None);
			}
		}

		private Cyrotor.Mercury.Session.Session GetSession()
		{
			Cyrotor.Framework.Session.ISessionService sessionService = Services.GetService<Cyrotor.Framework.Session.ISessionService>();
			return sessionService != null ? sessionService.Session as Cyrotor.Mercury.Session.Session : null;
		}

		private void GetRemotePersonaStatuses()
		{
			if (this.TryGetUserId(out int _) && !this.getRemotePersonaeRequest.IsRunning)
			{
				this.getRemotePersonaeRequest.Start(this.httpClient, this.playerProfileSummary.LocalData.UserId);
			}
		}

		private void CreatePersonaRequests()
		{
			this.getPersonaeRequest = this.AddRequest(new GetPersonaeRequest(this.GetPersonaeRequest_Dismissed));
			this.getRemotePersonaeRequest = this.AddRequest(new GetRemotePersonaeRequest(this.GetRemotePersonaeRequest_Dismissed));
		}

		private void ClearRemoteData()
		{
			this.remotePersonae.Clear();
			this.remoteStatusPerPersonaPreset.Clear();
			this.unlockedDroppables.Clear();
			this.availableChestsByDroppableType.Clear();
			this.PersonaPresetListingChanged?.Invoke();
		}

		private void GetPersonaeRequest_Dismissed(Cyrotor.Mercury.PlayerProfile.HttpRequest request)
		{
			if (request.ResponseState == ResponseState.None && this.getPersonaeRequest.UnlockedPersonae != null)
			{
				this.remotePersonae.Clear();
				this.getPersonaeRequest.UnlockedPersonae.CopyTo(this.remotePersonae);
			}

			this.PersonaeGot?.Invoke(request.ResponseState);
		}

		private void GetRemotePersonaeRequest_Dismissed(Cyrotor.Mercury.PlayerProfile.HttpRequest request)
		{
			if (request.ResponseState == ResponseState.None)
			{
				this.remoteStatusPerPersonaPreset.Clear();
				foreach (KeyValuePair<string, int> status in this.getRemotePersonaeRequest.StatusPerInfluencerPersona)
				{
					this.remoteStatusPerPersonaPreset[status.Key] = status.Value;
				}

				this.PersonaPresetListingChanged?.Invoke();
			}
		}
	}
}
