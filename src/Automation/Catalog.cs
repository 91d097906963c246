/*
 * Exposes a set of automation entry points, each a static iterator method tagged with a Test
 * attribute whose text describes its scenario. Every method runs the same sequence: wait until the
 * runtime reaches the out-game state, wait for the loading screen to hide, load an
 * AutomationAssetTest asset by a fixed GUID string, then yield that asset's DoTest enumerator to
 * the caller. The class has no fields, so the methods share no state and can be enumerated in any
 * order. The scenario itself lives in the loaded asset. If the asset cannot be loaded, an error is
 * logged and the method ends without running anything.
 */
using System.Collections;

using Cyrotor.Framework.Automation;
using Cyrotor.Mercury.Runtime;

namespace Cyrotor.Mercury.Automation
{
    /// <summary>
    /// Static container only. Nothing is cached between runs, so each enumeration of a method looks
    /// its asset up again through the asset database.
    /// </summary>
    public static class Catalog
    {
        #region Auto Resolve
        /// <summary>
        /// Calling this method, like every method below, only creates an iterator and runs none of
        /// its body. Work starts when the caller enumerates it, and each yield return hands the
        /// caller a value to wait on before the body continues.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Spawn all Unit on the map")]
        public static IEnumerator DoSpawnAllUnits()
        {
            // This wait comes before the asset load, so the load and the test start only once the
            // runtime state is RuntimeState_OutGame. Without it, they would start in whatever
            // state the game is in when enumeration begins.
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            // Reaching the out-game state is not treated as ready on its own. This second wait
            // holds the test until the loading screen is hidden. Every method in the class
            // performs these two waits in this order.
            yield return Operations.DoWaitForLoadingScreenToHide();

            // This literal alone decides which AutomationAssetTest asset defines the scenario; the
            // rest of the body does not depend on it. Keeping it in a local lets the load and the
            // error message use the same value.
            string assetGuid = "057cf8b4798417a4d83fed0611bd0e39";
            // The asset is looked up through a Guid built from the literal. A null result is the
            // only failure this method checks for.
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            // A missing asset does not throw here. The method logs and reaches the end of its
            // body, so enumeration finishes normally right after the two waits and the caller
            // receives no further values.
            if (automationTest == null)
            {
                // Placeholder {0} receives the AutomationAssetTest type and {1} receives the GUID
                // string, so the log entry identifies exactly which asset could not be loaded.
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                // The enumerator returned by DoTest is yielded to the caller as a single value. No
                // code follows it, so this iterator ends as soon as the caller moves past that
                // value.
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// Same gate, load and hand-off as the all-units test, with a different GUID. Which units
        /// are spawned is not chosen here; the filter comes only from the loaded asset.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Spawn all Cavalry Unit on the map")]
        public static IEnumerator DoSpawnAllCavalryUnits()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            // Only this GUID differs from the previous method; the type, log text and control flow
            // are identical.
            string assetGuid = "bad25dac96935b34d912cb2756f96330";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                // When this value is yielded, the two waits have already finished, so the asset's
                // test always begins from the out-game state with no loading screen visible.
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// This method loads no saves itself. Its body is the same out-game gate followed by an
        /// asset hand-off, so the list of saves checked belongs entirely to the asset.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Load multiple saves to ensure they still works properly")]
        public static IEnumerator DoSaveCompatibilityCheck()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            // Pointing this test at a different set of saves means pointing it at a different
            // AutomationAssetTest asset through this GUID; no other line would change.
            string assetGuid = "25ae327a5c2ec6c4e85a953174bef692";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                // If the asset loaded, this is the method's last yield; if it did not, the method
                // ends after the log call above with no yield at all.
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// The counts in the description, ten simple battles and then ten complex ones, are not
        /// passed from here. DoTest takes no arguments, so both numbers and their order live in the
        /// asset.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Play 10 simple battles then 10 complex ones.")]
        public static IEnumerator DoPlayManyBattles()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            // The asset named by this GUID is distinct from the one used by the simple-battles and
            // complex-battles entry points below, even though this description covers both kinds.
            string assetGuid = "819bf943ca26f804e963064ea8b0c512";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// The X in the description is not set by this method. No parameter or field reaches
        /// DoTest, so the number of battles comes only from the loaded asset.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Play X simple battles.")]
        public static IEnumerator DoPlayManySimpleBattles()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            // Each battle-count variant has its own GUID. Changing how many battles run means
            // editing the asset this points to, not this code.
            string assetGuid = "0e657347c0c7c104395f7325fb2a7696";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// Same pattern as the simple-battles test. The cavalry focus is expressed only by which
        /// asset the GUID selects.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Play X cavalry battles.")]
        public static IEnumerator DoPlayManyCavalryBattles()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            string assetGuid = "da4f7499a1d34544f9f2fd7fb74c44e0";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            // A null here skips the whole test but still counts as normal completion of this
            // iterator, so failure shows up only as the logged error.
            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// The complex-battles variant; its difference from the simple one is confined to the GUID
        /// and the description text.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Play X complex battles.")]
        public static IEnumerator DoPlayManyComplexBattles()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            string assetGuid = "0956ec55503b4f741bbd9532c51acd26";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// The ranged-battles variant; nothing in the body refers to unit kinds, so the ranged
        /// setup is defined by the asset alone.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Play X ranged battles.")]
        public static IEnumerator DoPlayManyRangedBattles()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            string assetGuid = "9211af64b82bcaf46815ad43de015509";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            // Nothing is retried on failure: a missing asset logs one error and the method ends.
            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// The naval-battles variant. Its gate is still the out-game wait, so any map or scenario
        /// setup for naval play happens inside DoTest.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Play X naval battles.")]
        public static IEnumerator DoPlayManyNavalBattles()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            // The naval and naval-transport tests below load separate assets. Sharing one scenario
            // would mean pointing both GUIDs at the same asset.
            string assetGuid = "d42a3baff458f3c4ba28dbf397c57d2d";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// The naval-transport variant, again differing from its neighbours only in GUID and
        /// description.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Play X naval transport battles.")]
        public static IEnumerator DoPlayManyNavalTransportBattles()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            string assetGuid = "60c2640dee97f2942b9ea63a3edd77e5";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                // The transport-specific steps run inside this yielded enumerator; this method
                // adds nothing before or after them.
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// The auto-resolve variant. Although the region is named Auto Resolve, this is the only
        /// method in it whose description mentions auto-resolving all its battles. How battles are
        /// resolved is decided by the asset.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Play X auto resolved battles.")]
        public static IEnumerator DoPlayManyAutoResolvedBattles()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            // This GUID selects the asset that carries the auto-resolve scenario.
            string assetGuid = "e78809e21a4a9ea4b8f25dc816e237ac";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// The low-frame-rate variant. No frame-rate setting is made here, so any throttling is
        /// applied by the asset during DoTest.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Play X battles with low FPS.")]
        public static IEnumerator DoPlayManyLowFPSBattles()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            string assetGuid = "c2dae59001ad7f8458c5d7784081130d";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                // Because the frame rate is controlled inside the asset, the two waits above run
                // at whatever rate the game is already using.
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// The range [0, 30] appears only in the description text. No value from it reaches code
        /// here, so the actual bounds are whatever the asset applies.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Play X battles with variable FPS [0, 30].")]
        public static IEnumerator DoPlayManyVariableFPSBattles()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            // The variable-rate and low-rate tests use separate assets, so their settings can be
            // changed independently through their GUIDs.
            string assetGuid = "8ad051535f2d3f5478c7af40ab1ade5b";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// The ten battles and the deploy-then-auto-resolve sequence in the description are all
        /// carried out by the asset. This method only gates and hands off.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Spawn 10 battles, deploy them, autoresolve them when out of deployment...")]
        public static IEnumerator DoDeployManyBattles()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            // This is the last GUID inside the Auto Resolve region; the methods after it use the
            // same pattern for campaign, UI, multiplayer and editor runs.
            string assetGuid = "d2a124a5c391be348857b95d389c28bc";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        #endregion

        /// <summary>
        /// From here the tests cover campaign runs. The turn count, quick-save, return to main menu
        /// and reload named in the description are all steps of the asset's DoTest, not of this
        /// method.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Launch new singleplayer game, play 8 turns, quick-save, then get back to main menu, and finally reload the last save.")]
        public static IEnumerator DoPlay6TurnAndSave()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            // The number of turns played is not taken from the method name or the description. It
            // follows only from the asset this GUID selects.
            string assetGuid = "dbfddb52dfe289747b80d31960fa4949";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// The 15-turn variant of the save-and-reload run, differing only by GUID and description.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Launch new singleplayer game, play 15 turns, quick-save, then get back to main menu, and finally reload the last save.")]
        public static IEnumerator DoPlay15TurnAndSave()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            string assetGuid = "8131f8aecd01fca48ad496d798e9fb21";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                // The reload of the last save happens inside this yielded test, so this method
                // ends only after the caller has finished with the whole play, save and reload
                // sequence.
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// The 100-turn variant. Longer runs use the same entry gate, so only the asset controls
        /// how long the run takes.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Launch new singleplayer game, play 100 turns, quick-save, then get back to main menu, and finally reload the last save.")]
        public static IEnumerator DoPlay100TurnAndSave()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            string assetGuid = "d2767d169d6785048a6948ad5c202521";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// Random difficulty is not chosen in this method; no random value is drawn here, so the
        /// choice is made inside the asset.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Launch new singleplayer game at random difficulty, play 100 turns, quick-save, then get back to main menu, and finally reload the last save.")]
        public static IEnumerator DoPlay100TurnAtRandomDifficultyAndSave()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            // This asset and the fixed-difficulty 100-turn asset are selected separately, so the
            // two runs can differ in more than difficulty.
            string assetGuid = "8aff7b70dc6eb6b4099c183082f25cc9";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// The 200-turn variant with fixed difficulty.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Launch new singleplayer game, play 200 turns, quick-save, then get back to main menu, and finally reload the last save.")]
        public static IEnumerator DoPlay200TurnAndSave()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            string assetGuid = "c6543084e49797b469f3699ec82abf02";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// The 200-turn random-difficulty variant; as with the 100-turn one, the difficulty roll
        /// belongs to the asset.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Launch new singleplayer game at random difficulty, play 200 turns, quick-save, then get back to main menu, and finally reload the last save.")]
        public static IEnumerator DoPlay200TurnAtRandomDifficultyAndSave()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            string assetGuid = "76c62b4cc39f0af4897f04f114986366";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// The 300-turn variant with fixed difficulty.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Launch new singleplayer game, play 300 turns, quick-save, then get back to main menu, and finally reload the last save.")]
        public static IEnumerator DoPlay300TurnAndSave()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            string assetGuid = "a71baa0005390434a8f362435b05f366";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// The 300-turn random-difficulty variant, the longest campaign run described in this
        /// class.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Launch new singleplayer game at random difficulty, play 300 turns, quick-save, then get back to main menu, and finally reload the last save.")]
        public static IEnumerator DoPlay300TurnAtRandomDifficultyAndSave()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            string assetGuid = "4e9395c97660e344783871a9599a9b29";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// The math checks are defined by the asset. This method still waits for the out-game state
        /// and the hidden loading screen first, even though the description mentions no game state.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Test dev3d math operations")]
        public static IEnumerator DoTestDev3dMath()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            string assetGuid = "78b282a290d05874a9bdb8d8aa554b58";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// World generation is tested entirely inside DoTest; this method provides only the
        /// out-game starting point.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Test world generation")]
        public static IEnumerator DoTestWorldGeneration()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            string assetGuid = "4c675b8634a272148b12eccec0d4dbc9";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// Which out-game windows are opened, and what is changed in them, is decided by the asset.
        /// The loading-screen wait keeps those interactions from starting while the screen is still
        /// shown.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Open all out-game windows, try to change various stuff inside.")]
        public static IEnumerator DoTestOutGameUI()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            string assetGuid = "c68b1dafca3840f42bf832a45ee2d87b";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// Starting the new game and leaving it are both steps inside the asset; this method only
        /// waits for the out-game state beforehand.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Test new singleplayer game then leave immediatly.")]
        public static IEnumerator DoNewGameThenLeave()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            string assetGuid = "e4b87d5590a9b504f9402d3ac8ea32d0";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// The diplomacy scenario is loaded through the same typed lookup, so only a null result is
        /// treated as a load failure.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Test Diplomacy")]
        public static IEnumerator DoTestDiplomacy()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            string assetGuid = "0d27fae8bf436f945b7efc22024f5a6b";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// Same structure as the other out-game entry points; leaving is a step of the asset's
        /// test.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Test Outgame then leave")]
        public static IEnumerator DoTestOutgameThenLeave()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            string assetGuid = "cd2c55e24eb816a48bffdadae1f2f9b5";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// The avatar reference checks are carried out by the loaded asset; this body does not
        /// inspect any avatar data.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Test Avatar References")]
        public static IEnumerator DoTestAvatarReference()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            string assetGuid = "6d39d510c378c2b4295e475c5d11bb36";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// Loading the large save and playing five turns both happen inside the asset. This method
        /// only provides the out-game starting point.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Test load mega save and play 5 turns")]
        public static IEnumerator DoTestLoadMegaSave()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            // Unlike the other methods, this one has no local for the GUID; the same literal is
            // written twice, once here and once in the log call. Changing the asset means editing
            // both, so that the error still reports the GUID actually requested.
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid("c9f30cfcf37d2a64d82f8546dc1b504a"));
            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), "c9f30cfcf37d2a64d82f8546dc1b504a");
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }


        /// <summary>
        /// Hosting and waiting for a client happen inside DoTest. DoJoinAndPlayUntilServerQuits,
        /// below, is the entry point whose description covers the joining side. Each loads its own
        /// asset, and nothing in this class links the two.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Host new multiplayer game, wait for client, play 6 turns, quick-save, then get back to main menu.")]
        public static IEnumerator DoHostAndPlay6TurnsAndSave()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            // The local out-game gate above applies only to this instance. Any readiness of a
            // remote client is checked, if at all, by the asset.
            string assetGuid = "b1a5502f11520ed409016b54e5b1e962";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// The 100-turn hosted variant, differing from the 6-turn one only by GUID and description.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Host new multiplayer game, wait for client, play 100 turns, quick-save, then get back to main menu.")]
        public static IEnumerator DoHostAndPlay100TurnsAndSave()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            string assetGuid = "8611937292578c1419eb1b9cc9785878";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                yield return automationTest.DoTest();
            }
        }
        /// <summary>
        /// Nothing in this method detects the server quitting. Its iterator ends only when the
        /// caller finishes with the DoTest value, so the stop condition lives in the asset.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Join a lobby and play til the server quits.")]
        public static IEnumerator DoJoinAndPlayUntilServerQuits()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            string assetGuid = "46d3f190c04f2f94e8217f82ae2d15cc";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                // Because the test is yielded as one value, this method keeps its place until the
                // whole joined session handled by the asset is over.
                yield return automationTest.DoTest();
            }
        }


        /// <summary>
        /// This test moves from the out-game to the map editor and back, yet its entry gate is the
        /// same out-game wait as every other test. Returning to the out-game is the asset's job.
        /// </summary>
        [Cyrotor.Framework.Automation.Test("Open the Map Editor with a map then go back to the OutGame.")]
        public static IEnumerator DoOpenMapEditorThenCloseMapEditor()
        {
            yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            yield return Operations.DoWaitForLoadingScreenToHide();

            // This GUID selects the asset that names the map and drives the editor session.
            string assetGuid = "dd419d1f05a8b764196a09a9ceb2fb06";
            AutomationAssetTest automationTest = Cyrotor.Framework.Asset.AssetDatabase.LoadAsset<AutomationAssetTest>(new Cyrotor.Framework.Guid(assetGuid));

            if (automationTest == null)
            {
                Cyrotor.Diagnostics.LogError("Unable to load {0} : {1}", typeof(AutomationAssetTest), assetGuid);
            }
            else
            {
                // As in every method here, the out-game wait and the loading-screen wait have
                // completed before this point, so the editor run starts from a known out-game
                // state.
                yield return automationTest.DoTest();
            }
        }
    }
}
