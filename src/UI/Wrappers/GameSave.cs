/*
 * Wraps one save container for display in the UI. Bind reads the container's metadata and rebuilds
 * it from the full save descriptor when any key field is missing. It then copies the loaded mods
 * list, rewrites auto-save and quick-save titles into localized formats, and decides whether the
 * save is valid. Most display properties read straight from the cached metadata, so they return
 * defaults until Bind has run, and Unbind resets everything to that unbound state.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Storage;
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.UI.Wrappers
{
	using static Cyrotor.Mercury.UI.Utils;
    public class GameSave
    {
        public GameSave()
        {
            StorageContainerInfo = default(StorageContainerInfo);
            IsBound = false;
        }


        public GameSave(StorageContainerInfo storageContainerInfo)
        {
            Bind(storageContainerInfo);
        }


        public StorageContainerInfo StorageContainerInfo { get; private set; }

        public string SaveTitle
        {
            get
            {
                return this.gameSaveMetadata.Title;
            }
        }

        public string FactionName
        {
            get
            {
                // An empty or missing faction name yields an empty string without any localization
                // lookup.
                if (string.IsNullOrEmpty(this.gameSaveMetadata.FactionName))
                {
                    return string.Empty;
                }
                return TextUtils.Localize(DataUtils.GetTitle(new StaticString(this.gameSaveMetadata.FactionName)), false);
            }
        }

        public string EraName
        {
            get
            {
                if (string.IsNullOrEmpty(this.gameSaveMetadata.EraName))
                {
                    return string.Empty;
                }
                EraUIMapper uimapper = DataUtils.GetUIMapper<EraUIMapper>(new StaticString(this.gameSaveMetadata.EraName));
                return TextUtils.Localize(uimapper.EraFullName, false);
            }
        }

        public int Turn
        {
            get
            {
                return this.gameSaveMetadata.Turn;
            }
        }

        public DateTime LastModificationDate
        {
            get
            {
                return this.gameSaveMetadata.DateTime;
            }
        }

        public bool IsAutoSave
        {
            get
            {
                // Detection relies only on the container name prefix; for example, a container
                // named "auto-save 3" counts as an auto-save.
                return this.gameSaveMetadata.StorageContainerInfo.Name.StartsWith("auto-save");
            }
        }

        public bool IsQuicksave
        {
            get
            {
                return this.gameSaveMetadata.StorageContainerInfo.Name.StartsWith("quick-save");
            }
        }

        public bool IsBound { get; private set; }

        public bool IsValid { get; private set; }

        public string ScenarioName
        {
            get
            {
                return this.gameSaveMetadata.ScenarioName;
            }
        }

        public bool IsSoloSave
        {
            get
            {
                return this.gameSaveMetadata.IsSoloSave;
            }
        }

        public void Bind(StorageContainerInfo storageContainerInfo)
        {
            StorageContainerInfo = storageContainerInfo;
            IGameSerializationService service = Services.GetService<IGameSerializationService>();
            this.gameSaveMetadata = new GameSaveMetadata(StorageContainerInfo);
            // The descriptor is fetched on every bind, even when the metadata is complete, because
            // CopyModsList below needs it.
            GameSaveDescriptor gameSaveDescriptor = service.RetrieveGameSaveDescriptorFromSave(StorageContainerInfo);
            // Recreation has to happen before the title rewrite, which reads FactionName, Turn and
            // Title from the metadata.
            if (this.IsGameSaveMetadataIncomplete(this.gameSaveMetadata))
            {
                this.RecreateGameSaveMetadata(storageContainerInfo, gameSaveDescriptor);
            }
            this.CopyModsList(gameSaveDescriptor);
            if (this.IsAutoSave)
            {
                // Only the literal "auto-save" part of the title is translated, and the result
                // fills the third slot of the format after faction name and turn. For example,
                // "auto-save 7" becomes the localized word followed by " 7".
                string autoSaveTitle = this.gameSaveMetadata.Title.Replace("auto-save", TextUtils.StartLocalize("%GameSavesAutoSaveTitle").Translate("auto-save"));
                this.gameSaveMetadata.Title = TextUtils.Localize("%GameSavesAutoSaveTitleFormat", new object[]
                {
                    this.FactionName,
                    this.Turn,
                    autoSaveTitle
                });
            }
            else if (this.IsQuicksave)
            {
                string quickSaveTitle = this.gameSaveMetadata.Title.Replace("quick-save", TextUtils.StartLocalize("%GameSavesQuickSaveTitle").Translate("quick-save"));
                this.gameSaveMetadata.Title = TextUtils.Localize("%GameSavesQuickSaveTitleFormat", new object[]
                {
                    this.FactionName,
                    this.Turn,
                    quickSaveTitle
                });
            }
            // Builds below Preview accessibility treat every save as valid; otherwise the
            // presentation check decides, and it receives the metadata by ref.
            this.IsValid = (Cyrotor.Framework.Application.Version.Accessibility < ApplicationAccessibility.Preview || PresentationUtils.IsGameSaveValidForPresentation(ref this.gameSaveMetadata));
            this.IsBound = true;
        }


        public void Unbind()
        {
            this.LoadedModsInfos.Clear();
            StorageContainerInfo = default(StorageContainerInfo);
            this.gameSaveMetadata = default(GameSaveMetadata);
            this.IsBound = false;
        }


        public override string ToString()
        {
            // An unbound save has a null title, so this falls back to an empty string.
            return this.SaveTitle ?? "";
        }
        
        private bool IsGameSaveMetadataIncomplete(GameSaveMetadata gameSaveMetadata)
        {
            // Any one of these (an empty string, a default date, a zero turn or a zero tolerance
            // level) marks the metadata incomplete, so metadata that records turn 0 also counts as
            // incomplete.
            return string.IsNullOrEmpty(gameSaveMetadata.Title) || gameSaveMetadata.DateTime == default(DateTime) || string.IsNullOrEmpty(gameSaveMetadata.FactionName) || string.IsNullOrEmpty(gameSaveMetadata.EraName) || gameSaveMetadata.Turn == 0 || gameSaveMetadata.SerializationToleranceLevel == 0;
        }


        private void CopyModsList(GameSaveDescriptor gameSaveDescriptor)
        {
            // Cleared first so a rebind never keeps mods from the previous save; a null descriptor
            // leaves the list empty.
            this.LoadedModsInfos.Clear();
            if (gameSaveDescriptor != null)
            {
                // Versions are read at the same index as names, so ModsLoadedVersion is read as a
                // parallel array at least as long as ModsLoaded.
                int loadedModCount = (gameSaveDescriptor.ModsLoaded != null) ? gameSaveDescriptor.ModsLoaded.Length : 0;
                this.LoadedModsInfos.Reserve(loadedModCount);
                for (int i = 0; i < loadedModCount; i++)
                {
                    this.LoadedModsInfos.Add(new GameSave.LoadedModInfo
                    {
                        Name = gameSaveDescriptor.ModsLoaded[i],
                        Version = gameSaveDescriptor.ModsLoadedVersion[i]
                    });
                }
            }
        }


        private void RecreateGameSaveMetadata(StorageContainerInfo storageContainerInfo, GameSaveDescriptor gameSaveDescriptor)
        {
            Diagnostics.LogWarning("Save " + StorageContainerInfo.Name + " has incomplete metadata, proceeding to load game save descriptor. ");
            if (gameSaveDescriptor != null)
            {
                // The version and serialization format come from the container-built metadata
                // before it is replaced.
                this.gameSaveMetadata = new GameSaveMetadata(gameSaveDescriptor, this.gameSaveMetadata.Version, Path.GetSerializationFormatFromPath(this.gameSaveMetadata.DescriptorFileName));
            }
            // Without a descriptor the metadata stays as built from the container, and a missing
            // title falls back to the container name.
            if (string.IsNullOrEmpty(this.SaveTitle))
            {
                this.gameSaveMetadata.Title = storageContainerInfo.Name;
            }
            if (gameSaveDescriptor != null)
            {
                this.gameSaveMetadata.IsSoloSave = (gameSaveDescriptor.GameSaveSessionDescriptor.SessionMode == SessionMode.Solo);
            }
        }


        public PerformanceList<GameSave.LoadedModInfo> LoadedModsInfos;


        private GameSaveMetadata gameSaveMetadata;

        public struct LoadedModInfo
        {
            public StaticString Name;

            public string Version;
        }
    }
}
