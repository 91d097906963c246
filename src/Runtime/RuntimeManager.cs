/*
 * Loads runtime modules and reloads the runtime behind the loading screen. Reloads come in through
 * IRuntimeConfigurationService, which this manager registers on itself once the base services are
 * bound. DoReloadRuntime locks the loading screen and feeds it per-type progress from the database
 * load events. It then waits for the base class to produce a Runtime and posts that runtime's
 * initial state. Before modules are gathered, a whitelist assembly validator is installed; modules
 * then come from command-line names, the public modification folder and the Community folder.
 * Start and shutdown wrap the base sequence with initializing and releasing the
 * SimulationController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Simulation;

using UnityEngine;

namespace Cyrotor.Mercury.Runtime {
    public class RuntimeManager : Framework.Runtime.RuntimeManager, IRuntimeConfigurationService {
        /// <summary>
        /// Folders that runtime modules are scanned from, each given as a folder name plus an affix
        /// string.
        /// </summary>
        public struct RuntimeModuleFolders {
            public struct RuntimeModuleFolderInfo {
                public readonly string Name;
                public readonly string Affix;

                public RuntimeModuleFolderInfo(string name, string affix) {
                    this.Name = name;
                    this.Affix = affix;
                }
            }

            /// <summary>
            /// Yields Public first and Community second, in that fixed order.
            /// </summary>
            internal static IEnumerable<RuntimeModuleFolderInfo> EnumerateRuntimeModuleFolders() {
                yield return RuntimeModuleFolders.Public;
                yield return RuntimeModuleFolders.Community;
            }

            #region Folders

            public static readonly RuntimeModuleFolderInfo Public = new RuntimeModuleFolderInfo("Public", "public:/");
            /// <summary>
            /// Passed to EnumerateRuntimeModules without a path, this resolves to
            /// &lt;GameDirectory&gt;/Community.
            /// </summary>
            public static readonly RuntimeModuleFolderInfo Community = new RuntimeModuleFolderInfo("Community", "community:/");

            #endregion
        }

        private const string AssetsFolder = "Assets/Data";
        private static readonly string AssetsModificationFolder = AssetsFolder + "/Modifications";

        /// <summary>
        /// Optional sprite; when assigned it replaces the loading screen background at the start of
        /// each reload.
        /// </summary>
        public Sprite LoadingScreenBackground;

        #region IRuntimeConfigurationService Members

        /// <summary>
        /// Runs the reload as an async operation so it can span frames; any exception it throws,
        /// including the missing initial state, goes to ReloadRuntimeExceptionHandler.
        /// </summary>
        void IRuntimeConfigurationService.ReloadRuntime(RuntimeStateConfigurationParameter runtimeStateConfigurationParameter) {
            this.StartAsyncOperation(DoReloadRuntime, runtimeStateConfigurationParameter)
                .UponException(ReloadRuntimeExceptionHandler);
        }

        #endregion

        private IEnumerator DoReloadRuntime(RuntimeStateConfigurationParameter runtimeStateConfigurationParameter) {
            if (LoadingScreenBackground != null) {
                LoadingScreen.ChangeBackgroundImage(LoadingScreenBackground, true);
            }

            // The "runtime" lock taken here is released in Begin of RuntimeState_InGame and
            // RuntimeState_MapEditor.
            LoadingScreen.Lock("runtime");

            // Progress and ranges from an earlier load are cleared, so the bar is rebuilt only
            // from the bundles loaded in this reload.
            LoadingScreen.ClearProgress();
            LoadingScreen.ClearRanges();

            LoadingScreen.SetTitle("Loading Modules");

            // Lets two frames pass between the loading screen changes above and the start of the
            // reload.
            yield return Coroutine.DoWaitForNumberOfFrames(2);

            // Removing before adding leaves exactly one subscription each, even when an earlier
            // reload ended by exception before its handlers were detached.
            Framework.Databases.LoadingOfTypesFromAssetBundle -= this.Databases_LoadingOfTypesFromAssetBundle;
            Framework.Databases.LoadingOfTypeFromAssetBundle -= this.Databases_LoadingOfTypeFromAssetBundle;
            Framework.Databases.LoadingOfTypesFromAssetBundle += this.Databases_LoadingOfTypesFromAssetBundle;
            Framework.Databases.LoadingOfTypeFromAssetBundle += this.Databases_LoadingOfTypeFromAssetBundle;

            // Completion is not taken from this call; it is detected by polling base.Runtime once
            // per frame below.
            base.ReloadRuntime(runtimeStateConfigurationParameter.Configuration);

            while (base.Runtime == null) {
                yield return null;
            }

            // Detached once the runtime exists, so later database loads no longer drive the
            // loading screen.
            Framework.Databases.LoadingOfTypesFromAssetBundle -= this.Databases_LoadingOfTypesFromAssetBundle;
            Framework.Databases.LoadingOfTypeFromAssetBundle -= this.Databases_LoadingOfTypeFromAssetBundle;

            var initialStateType = base.Runtime.FiniteStateMachine.InitialStateType;

            // A runtime without an initial state cannot start; the throw sends control to
            // ReloadRuntimeExceptionHandler through the async operation.
            if (initialStateType != null) {
                base.Runtime.FiniteStateMachine.PostStateChange(initialStateType);
            } else {
                throw new RuntimeException("Runtime instance (of type: '{0}') has no initial state.".Format(base.Runtime.GetType().FullName));
            }
        }

        /// <summary>
        /// Registers one range of weight 1.0 per type, keyed
        /// "Runtime.ReloadRuntime||&lt;bundle&gt;, &lt;type full name&gt;"; a bundle with three
        /// types adds three equal ranges before NormalizeRanges is called. The key must match the
        /// one built in Databases_LoadingOfTypeFromAssetBundle.
        /// </summary>
        private void Databases_LoadingOfTypesFromAssetBundle(string assetBundleName, Type[] types) {
            foreach (Type type in types) {
                LoadingScreen.SetRange("Runtime.ReloadRuntime||" + assetBundleName + ", " + type.FullName, 1.0f);
            }

            LoadingScreen.NormalizeRanges();
        }

        /// <summary>
        /// Marks one type's range complete by setting progress 1.0 under the same key; the loaded
        /// objects are not used here.
        /// </summary>
        private void Databases_LoadingOfTypeFromAssetBundle(string assetBundleName, Type type, UnityEngine.Object[] objects) {
            LoadingScreen.SetProgress("Runtime.ReloadRuntime||" + assetBundleName + ", " + type.FullName, 1.0f);
        }

        /// <summary>
        /// Wraps the failure in an ApplicationQuitPopup and passes it to RuntimeState_OutGame as a
        /// state parameter; RuntimeState.Begin enqueues parameters that are RuntimeStatePopup
        /// instances.
        /// </summary>
        private void ReloadRuntimeExceptionHandler(Exception exception) {
            var popup = new ApplicationQuitPopup(exception);
            base.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), new object[] { popup });
        }

        /// <summary>
        /// A failing SimulationController.Release is only logged, so the base shutdown still runs.
        /// </summary>
        public override IEnumerator DoShutdown() {
            try {
                SimulationController.Release();
            } catch (Exception exception) {
                Diagnostics.LogException(exception);
            }

            yield return base.DoShutdown();
        }

        /// <summary>
        /// The simulation controller is initialized only after the base start sequence completes,
        /// the reverse of DoShutdown's order.
        /// </summary>
        public override IEnumerator DoStart() {
            yield return base.DoStart();

            SimulationController.Initialize();
        }

        /// <summary>
        /// Tells the base manager to use Runtime from this namespace as the runtime class.
        /// </summary>
        protected override Type GetRuntimeClass() {
            return typeof(Runtime);
        }

        /// <summary>
        /// Registering after the base bindings is what makes ReloadRuntime reachable through
        /// Services.
        /// </summary>
        protected override IEnumerator DoBindServices() {
            yield return base.DoBindServices();

            Services.AddService(this as IRuntimeConfigurationService);
        }

        protected override IEnumerator DoLoadRuntimeModuleDatabase() {
            yield return base.DoLoadRuntimeModuleDatabase();

            // Type name patterns for the whitelist validator installed below; it is assigned
            // before any module in this method is mounted or scanned.
            string[] allowedPatterns = new string[]
            {
                // BCL
                "System.Array",
                "System.Collections.*",
                "System.Int32",
                "System.Math.*",
                "System.Object",
                "System.Random",
                "System.String",
                "System.Type",
                "System.Reflection.AssemblyTitleAttribute",
                "System.Reflection.AssemblyDescriptionAttribute",
                "System.Reflection.AssemblyConfigurationAttribute",
                "System.Reflection.AssemblyCompanyAttribute",
                "System.Reflection.AssemblyProductAttribute",
                "System.Reflection.AssemblyCopyrightAttribute",
                "System.Reflection.AssemblyTrademarkAttribute",
                "System.Reflection.AssemblyCultureAttribute",
                "System.Reflection.AssemblyVersionAttribute",
                "System.Reflection.AssemblyFileVersionAttribute",
                "System.Runtime.CompilerServices.CompilationRelaxationsAttribute",
                "System.Runtime.CompilerServices.RuntimeCompatibilityAttribute",
                "System.Runtime.InteropServices.ComVisibleAttribute",
                "System.Runtime.InteropServices.GuidAttribute",
                "System.RuntimeTypeHandle",
                "System.Diagnostics.DebuggableAttribute",
                "System.IDisposable",

                // UnityEngine
                "UnityEngine.Object",

                // Mercury
                "Cyrotor.AI.*",
                "Cyrotor.Diagnostics",
                "Cyrotor.FixedPoint",
                "Cyrotor.Mercury.AI.Brain.*",
                "Cyrotor.Mercury.Interop.AI.*",
                "Cyrotor.Mercury.Interop.TileInfo",
                "Cyrotor.Mercury.Interop.FimsInfo",
                "Cyrotor.Mercury.Data.*",
                "Cyrotor.Mercury.WorldPosition",
                "Cyrotor.StaticString",
            };

            AssemblyPlugin.AssemblyValidator = new AssemblyValidator(AssemblyValidator.CheckMethod.WhiteListings, allowedPatterns);

            // Command-line modules are looked up at <dataPath>/../AssetBundles/<module
            // name>/<bundle name>.assetbundle. For example, module "Alpha" with checked bundle
            // name "alpha" resolves to .../AssetBundles/Alpha/alpha.assetbundle.
            if (Mercury.Application.CommandLineArguments != null) {
                string[] runtimeModuleNames = Mercury.Application.CommandLineArguments.RuntimeModuleNames;

                if (runtimeModuleNames != null && runtimeModuleNames.Length > 0) {
                    for (int indexOfRuntimeModuleName = 0; indexOfRuntimeModuleName < runtimeModuleNames.Length; indexOfRuntimeModuleName++) {
                        string runtimeModuleName = runtimeModuleNames[indexOfRuntimeModuleName];

                        // An invalid name is logged with the returned error and skipped; a valid
                        // one also yields the bundle name used for the file.
                        if (!Mercury.Runtime.Runtime.CheckRuntimeModuleName(runtimeModuleName, out string error, out string bundleName)) {
                            Diagnostics.LogError(error);

                            continue;
                        }

                        string bundleFileName = bundleName + ".assetbundle";
                        string bundleFilePath = null;

                        string[] tokens = new string[] {
                            UnityEngine.Application.dataPath, "..", "AssetBundles", runtimeModuleName, bundleFileName
                        };

                        bundleFilePath = System.IO.Path.Combine(tokens);

                        // A missing bundle file is skipped without logging.
                        if (File.Exists(bundleFilePath)) {
                            // Mount names are bundle file names, so a second bundle with the same
                            // file name is rejected even from another module folder.
                            if (Framework.Asset.AssetDatabase.IsMounted(bundleFileName)) {
                                Diagnostics.LogError("An AssetBundle with the same name is already loaded (name: {0})!".Format(bundleFileName));
                                continue;
                            }

                            Framework.Asset.AssetBundle assetBundle = null;

                            // Mounted at the highest priority value with preloading; if mounting
                            // or the lookup by path fails, the module is skipped silently.
                            if (Framework.Asset.AssetDatabase.TryMountAssetBundle(bundleFileName, bundleFilePath, uint.MaxValue, Framework.Asset.AssetBundle.Options.Preload)) {
                                if (Framework.Asset.AssetDatabase.TryGetAssetBundleFromPath(bundleFilePath, out assetBundle)) {
                                    // The RuntimeModule asset must carry the module's own name;
                                    // when absent the bundle is unmounted again rather than left
                                    // loaded without a module.
                                    RuntimeModule runtimeModule = assetBundle.UnityObject.LoadAsset<RuntimeModule>(runtimeModuleName);

                                    if (runtimeModule == null) {
                                        Diagnostics.LogError("Unable to find a RuntimeModule inside the loaded asset bundle (path: {0} name: {1})!".Format(bundleFilePath, runtimeModuleName));
                                        Framework.Asset.AssetDatabase.UnmountAssetBundle(bundleFileName);
                                        continue;
                                    }

                                    RuntimeModuleInfo runtimeModuleInfo = RuntimeModuleInfo.CreateInstance(runtimeModule);

                                    // On success the bundle stays mounted, unlike bundles opened
                                    // by EnumerateRuntimeModules.
                                    this.TryAddRuntimeModuleInfo(runtimeModuleInfo);
                                }
                            }
                        }
                    }
                }
            }

            // Local Modifications
            string publicModificationDirectoryPath = Framework.Path.GetFullPath("Public/Modification", FileLocation.Framework);

            // The public folder is scanned at the framework's "Public/Modification" location
            // instead of the default game-directory path.
            this.EnumerateRuntimeModules(RuntimeModuleFolders.Public, publicModificationDirectoryPath);

            #region Enumerate Folders

            this.EnumerateRuntimeModules(RuntimeModuleFolders.Community);

            #endregion
        }

        // load the bundles
        private void EnumerateRuntimeModules(RuntimeModuleFolders.RuntimeModuleFolderInfo folderInfo, string path = null) {
            // Falls back to <GameDirectory>/<folder name>, e.g. <GameDirectory>/Community.
            if (string.IsNullOrEmpty(path)) {
                path = System.IO.Path.Combine(Framework.Application.GameDirectory, folderInfo.Name);
            }

            // Records a status message with code 0 naming the folder being scanned.
            this.SetLastError(0, "Enumerating runtime modules from folder '{0}' in '{1}'...", folderInfo.Name, path);

            DirectoryInfo directoryInfo = new DirectoryInfo(path);

            // A missing folder yields no modules and no error.
            if (directoryInfo.Exists) {
                const string Pattern = "*.assetbundle";

                // Searches all subfolders, so bundles nested at any depth are picked up.
                foreach (FileInfo fileInfo in directoryInfo.GetFiles(Pattern, SearchOption.AllDirectories)) {
                    UnityEngine.AssetBundle assetBundle = null;
                    bool alreadyMounted = false;

                    try {
                        string fileName = System.IO.Path.GetFileNameWithoutExtension(fileInfo.Name);

                        // A bundle already mounted in the AssetDatabase is reused instead of being
                        // loaded a second time from the same file.
                        alreadyMounted = Framework.Asset.AssetDatabase.TryGetAssetBundleFromPath(fileInfo.FullName, out assetBundle);

                        if (!alreadyMounted) {
                            assetBundle = UnityEngine.AssetBundle.LoadFromFile(fileInfo.FullName);
                        }

                        // The continue still runs the finally block, which has nothing to release
                        // when the bundle is null.
                        if (assetBundle == null) {
                            Diagnostics.LogError($"[Mercury] [RuntimeManager] Failed to load asset bundle from file (path: {fileInfo.FullName} loaded: {alreadyMounted}).");
                            continue;
                        }

                        // Looked up by file name without extension, so Alpha.assetbundle must hold
                        // a RuntimeModule asset named "Alpha"; bundles without one are skipped
                        // silently.
                        RuntimeModule runtimeModule = assetBundle.LoadAsset<RuntimeModule>(fileName);

                        if (runtimeModule != null) {
                            var runtimeModuleInfo = RuntimeModuleInfo.CreateInstance(runtimeModule);
                            // Folder-scanned modules keep their source file; command-line modules
                            // are added without one.
                            runtimeModuleInfo.File = fileInfo;

                            this.TryAddRuntimeModuleInfo(runtimeModuleInfo);
                        }
                    } catch (Exception exception) {
                        // A failure in one file is logged and the scan moves on to the next file.
                        Diagnostics.LogException(exception);
                    } finally {
                        // Only bundles opened here are unloaded; Unload(false) keeps already
                        // loaded assets such as the RuntimeModule alive, and bundles mounted by
                        // the AssetDatabase stay loaded.
                        if (assetBundle != null && !alreadyMounted) {
                            assetBundle.Unload(false);
                            assetBundle = null;
                        }
                    }
                }
            }
        }
    }
}
