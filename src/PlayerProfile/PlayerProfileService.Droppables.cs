using System;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.HttpRequest;

namespace Cyrotor.Mercury.PlayerProfile
{
	/// <summary>
	/// The droppables and their chests, held by the online profile: a droppable stays locked until
	/// the online profile lists it as unlocked.
	/// </summary>
	public partial class PlayerProfileService
	{
		private readonly HashSet<int> unlockedDroppables = new HashSet<int>();

		private Dictionary<int, int> availableChestsByDroppableType = new Dictionary<int, int>();

		private GetDroppablesRequest getDroppablesRequest;

		private GetDroppableChestsRequest getDroppableChestsRequest;

		private OpenDroppableChestRequest openDroppableChestRequest;

		private AddDroppableChestRequest addDroppableChestRequest;

		public event Action<ushort> DroppableDropped;

		public event Action<ResponseState> DroppablesGot;

		public event Action<ResponseState> ChestsGot;

		public event Action<ResponseState> ChestsOpened;

		public Dictionary<int, int> AvailableChestsByDroppableType
		{
			get
			{
				return this.availableChestsByDroppableType;
			}
		}

		/// <summary>
		/// No chest is earned by playing turns: the online profile gives the chests.
		/// </summary>
		public int MaxNumberOfTurnToUnlockDroppable
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// True when a droppable unlocks the avatar element and none of those droppables is unlocked.
		/// </summary>
		public bool IsLocked(AvatarManager.AvatarSlotPrefixes prefix, byte subType, byte elementKey)
		{
			IDatabase<DroppableDefinition> droppableDatabase = Databases.GetDatabase<DroppableDefinition>(false);
			if (droppableDatabase == null)
			{
				return false;
			}

			bool isDroppable = false;
			foreach (DroppableDefinition droppableDefinition in droppableDatabase)
			{
				DroppableDefinition.AvatarElementReference element = droppableDefinition.AvatarElementToUnlock;
				if (element.ElementPrefix != prefix || element.SubElementType != subType || element.ElementKey != elementKey)
				{
					continue;
				}

				if (this.unlockedDroppables.Contains(droppableDefinition.Key))
				{
					return false;
				}

				isDroppable = true;
			}

			return isDroppable;
		}

		/// <summary>
		/// True when the avatar preset belongs to a droppable set of which a droppable is not unlocked.
		/// </summary>
		public bool IsLocked(byte avatarPresetKey)
		{
			IDatabase<DroppableDefinition> droppableDatabase = Databases.GetDatabase<DroppableDefinition>(false);
			if (droppableDatabase == null)
			{
				return false;
			}

			foreach (DroppableDefinition droppableDefinition in droppableDatabase)
			{
				DroppableSetDefinition droppableSet = droppableDefinition.DroppableSet.IsNull ? null : droppableDefinition.DroppableSet.GetDatatableElement<DroppableSetDefinition>();
				AvatarPreset avatarPreset = droppableSet == null || droppableSet.AvatarPreset.IsNull ? null : droppableSet.AvatarPreset.GetDatatableElement<AvatarPreset>();
				if (avatarPreset != null && avatarPreset.Key == avatarPresetKey && !this.unlockedDroppables.Contains(droppableDefinition.Key))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Asks the online profile for the unlocked droppables; the outcome comes through <see cref="DroppablesGot"/>.
		/// </summary>
		public void GetDroppables()
		{
			if (this.connectionStatus != PlayerProfileConnectionStatus.Connected)
			{
				this.DroppablesGot?.Invoke(ResponseState.Unauthorized);
				return;
			}

			if (!this.getDroppablesRequest.IsRunning)
			{
				this.getDroppablesRequest.Start(this.httpClient, this.playerProfileSummary.LocalData.UserId);
			}
		}

		/// <summary>
		/// Asks the online profile for the chests to open; the outcome comes through <see cref="ChestsGot"/>.
		/// </summary>
		public void GetChests()
		{
			if (this.connectionStatus != PlayerProfileConnectionStatus.Connected)
			{
				this.ChestsGot?.Invoke(ResponseState.Unauthorized);
				return;
			}

			if (!this.getDroppableChestsRequest.IsRunning)
			{
				this.getDroppableChestsRequest.Start(this.httpClient, this.playerProfileSummary.LocalData.UserId, ref this.availableChestsByDroppableType);
			}
		}

		/// <summary>
		/// Opens a chest of the type; the outcome comes through <see cref="ChestsOpened"/>, and the
		/// droppable it gave through <see cref="DroppableDropped"/>.
		/// </summary>
		public void OpenChest(DroppableModifiers chestType)
		{
			if (this.connectionStatus != PlayerProfileConnectionStatus.Connected)
			{
				this.ChestsOpened?.Invoke(ResponseState.Unauthorized);
				return;
			}

			if (!this.openDroppableChestRequest.IsRunning)
			{
				this.openDroppableChestRequest.Start(this.httpClient, this.playerProfileSummary.LocalData.UserId, chestType);
			}
		}

		public bool TryGetDroppableDefinitionByKey(ushort uniqueId, out DroppableDefinition droppableDefinition)
		{
			droppableDefinition = null;
			IDatabase<DroppableDefinition> droppableDatabase = Databases.GetDatabase<DroppableDefinition>(false);
			if (droppableDatabase == null)
			{
				return false;
			}

			foreach (DroppableDefinition definition in droppableDatabase)
			{
				if ((ushort)definition.Key == uniqueId)
				{
					droppableDefinition = definition;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Gives the player a chest earned at the turn, on the online profile.
		/// </summary>
		public void UnlockChest(int turn)
		{
			if (this.connectionStatus != PlayerProfileConnectionStatus.Connected)
			{
				Diagnostics.LogWarning("The chest earned at turn {0} is not given: the player profile is not connected.", turn);
				return;
			}

			if (!this.addDroppableChestRequest.IsRunning)
			{
				this.addDroppableChestRequest.Start(this.httpClient, this.playerProfileSummary.LocalData.UserId, turn);
			}
		}

		private void CreateDroppableRequests()
		{
			this.getDroppablesRequest = this.AddRequest(new GetDroppablesRequest(this.GetDroppablesRequest_Dismissed));
			this.getDroppableChestsRequest = this.AddRequest(new GetDroppableChestsRequest(this.GetDroppableChestsRequest_Dismissed));
			this.openDroppableChestRequest = this.AddRequest(new OpenDroppableChestRequest(this.OpenDroppableChestRequest_Dismissed));
			this.addDroppableChestRequest = this.AddRequest(new AddDroppableChestRequest(this.AddDroppableChestRequest_Dismissed));
		}

		private void GetDroppablesRequest_Dismissed(Cyrotor.Mercury.PlayerProfile.HttpRequest request)
		{
			if (request.ResponseState == ResponseState.None && this.getDroppablesRequest.UnlockedDroppables != null)
			{
				this.unlockedDroppables.Clear();
				this.unlockedDroppables.UnionWith(this.getDroppablesRequest.UnlockedDroppables);
			}

			this.DroppablesGot?.Invoke(request.ResponseState);
		}

		private void GetDroppableChestsRequest_Dismissed(Cyrotor.Mercury.PlayerProfile.HttpRequest request)
		{
			this.ChestsGot?.Invoke(request.ResponseState);
		}

		private void OpenDroppableChestRequest_Dismissed(Cyrotor.Mercury.PlayerProfile.HttpRequest request)
		{
			this.ChestsOpened?.Invoke(request.ResponseState);
			if (request.ResponseState == ResponseState.None)
			{
				ushort droppableUniqueId = this.openDroppableChestRequest.OpennedDroppableUniqueId;
				this.unlockedDroppables.Add(droppableUniqueId);
				this.DroppableDropped?.Invoke(droppableUniqueId);
				this.GetChests();
			}
		}

		private void AddDroppableChestRequest_Dismissed(Cyrotor.Mercury.PlayerProfile.HttpRequest request)
		{
			if (request.ResponseState == ResponseState.None)
			{
				this.GetChests();
			}
		}
	}
}
