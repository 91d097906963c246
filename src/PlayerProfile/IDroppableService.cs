/*
 * Service contract for droppables and chests. The Get and Open calls have matching events that
 * pass a ResponseState, and DroppableDropped passes a ushort. Lock checks go by avatar slot parts
 * or by a preset key.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.HttpRequest;

namespace Cyrotor.Mercury.PlayerProfile
{
	public interface IDroppableService : IService
	{
		event Action<ushort> DroppableDropped;

		event Action<ResponseState> DroppablesGot;

		event Action<ResponseState> ChestsGot;

		event Action<ResponseState> ChestsOpened;

		Dictionary<int, int> AvailableChestsByDroppableType { get; }

		bool IsLocked(AvatarManager.AvatarSlotPrefixes prefix, byte subType, byte elementKey);

		bool IsLocked(byte avatarPresetKey);

		void GetDroppables();

		void GetChests();

		void OpenChest(DroppableModifiers chestType);

		/// <summary>
		/// Definitions are found by a ushort key through the try pattern.
		/// </summary>
		bool TryGetDroppableDefinitionByKey(ushort uniqueId, out DroppableDefinition droppableDefinition);
	}
}
