/*
 * Internal service contract for game saves, each addressed by a title string or by a
 * StorageContainerInfo. It lists saves and their descriptors, and checks, deletes and loads saves.
 * Its save calls return an AsyncOperation.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Storage;
using Cyrotor.Serialization;

namespace Cyrotor.Mercury.Game
{
	internal interface IGameSerializationService : IService
	{
		/// <summary>
		/// Uses the descriptor itself as the event argument type.
		/// </summary>
		event EventHandler<GameSaveDescriptor> GameSaveDescriptorChange;

		GameSaveDescriptor GameSaveDescriptor { get; set; }

		SerializationFormat SerializationFormat { get; set; }

		bool SaveExists(string title);

		bool DeleteSave(string title);

		IEnumerable<GameSaveDescriptor> EnumerateGameSaveDescriptors();

		IEnumerable<GameSaveFile> EnumerateGameSaveFiles();

		GameSaveDescriptor GetLatestValidGameSaveDescriptor();

		AsyncOperation QuickSave();

		bool LoadLatestSave();

		GameSaveDescriptor RetrieveGameSaveDescriptorFromSave(string title);

		GameSaveDescriptor RetrieveGameSaveDescriptorFromSave(StorageContainerInfo storageContainerInfo);

		/// <summary>
		/// gameSaveOptions defaults to None, so callers may leave it out.
		/// </summary>
		AsyncOperation SaveGame(string title, GameSaveOptions gameSaveOptions = GameSaveOptions.None);

		AsyncOperation SaveGame(StorageContainerInfo storageContainerInfo, GameSaveOptions gameSaveOptions = GameSaveOptions.None);
	}
}
