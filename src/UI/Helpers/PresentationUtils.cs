/*
 * Static helpers that turn game state into display decisions for the UI: when era star and medal
 * effects play, what a battle screen shows for a unit, siege engine and militia counts, and each
 * multiplayer player's connection and turn status. Most methods read global presentation snapshots
 * (GameSnapshot, BattleReportSnapshot, SandboxSnapshot) rather than their arguments, so results
 * follow the latest snapshot refresh. The only static state is the session service cached in
 * Multiplayer. The outer InitializeStatics and ReleaseStatics forward to Multiplayer's, and the
 * session-slot queries need that service to be set first.
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.UIFx;
using Cyrotor.Mercury.Terrain;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Helpers
{
    public static class PresentationUtils
    {
        /// <summary>
        /// Must run before any Multiplayer slot or color query, because those read the cached
        /// session service with no null check.
        /// </summary>
        public static void InitializeStatics()
        {
            PresentationUtils.Multiplayer.InitializeStatics();
        }

        /// <summary>
        /// After this, Multiplayer slot queries have no service to read until InitializeStatics is
        /// called again.
        /// </summary>
        public static void ReleaseStatics()
        {
            PresentationUtils.Multiplayer.ReleaseStatics();
        }

        /// <summary>
        /// Release-or-higher builds also require the save's serialization tolerance level to match
        /// the running application's exactly. Lower builds accept any valid save. For example, a
        /// release build whose tolerance level is 4 rejects a valid save written with level 3.
        /// </summary>
        public static bool IsGameSaveValidForPresentation(ref GameSaveMetadata gameSaveMetadata)
        {
            if (Cyrotor.Framework.Application.Version.Accessibility >= VersionFlags.Release)
            {
                if (gameSaveMetadata.IsValid)
                {
                    return gameSaveMetadata.SerializationToleranceLevel == Cyrotor.Framework.Application.Version.SerializationToleranceLevel;
                }
                return false;
            }
            return gameSaveMetadata.IsValid;
        }

        /// <summary>
        /// Only ancient ruins districts are ignored. Any other entity returns false, and so does
        /// null, because the `as` cast gives null.
        /// </summary>
        public static bool ShouldIgnoreClickedEntity(PresentationEntity clickedPresentationEntity)
        {
            PresentationDistrict presentationDistrict = clickedPresentationEntity as PresentationDistrict;
            if (presentationDistrict != null && presentationDistrict.DistrictType == DistrictTypes.AncientRuins)
            {
                return true;
            }
            return false;
        }

        public static class EraStars
        {
            /// <summary>
            /// Starts the gained effect only on stars that were newly gained. No change or a drop
            /// returns at once, so losing stars never plays anything. Both counts are clamped to
            /// the list size before the loop, so counts beyond the list cannot index past it.
            /// Example: previous 1, next 3 with five stars starts the effects on the stars at
            /// indices 1 and 2.
            /// </summary>
            public static void RefreshEraStarGainedFx(List<UIImage> allEraStars, int previousNumberOfGainedEraStars, int nextNumberOfGainedEraStars)
            {
                if (nextNumberOfGainedEraStars <= previousNumberOfGainedEraStars)
                {
                    return;
                }
                previousNumberOfGainedEraStars = Mathf.Clamp(previousNumberOfGainedEraStars, 0, allEraStars.Count);
                nextNumberOfGainedEraStars = Mathf.Clamp(nextNumberOfGainedEraStars, 0, allEraStars.Count);
                // The range is half-open: the star at index previous, the first newly gained one,
                // is included, and the star at index next is not.
                for (int i = previousNumberOfGainedEraStars; i < nextNumberOfGainedEraStars; i++)
                {
                    // A star with no UIFxRenderer among its children is skipped without error.
                    UIFxRenderer fxRenderer = allEraStars[i].gameObject.GetComponentInChildren<UIFxRenderer>();
                    if (fxRenderer != null)
                    {
                        fxRenderer.UIFxDefinitionReference.GetDatatableElement<UIFxDefinition>();
                        fxRenderer.StartUIFx();
                    }
                }
            }

            /// <summary>
            /// Binds each UIFxRenderer found under the medal to the fx reference with the same
            /// index, and records it in fxContinuousDatas for RefreshEraMedalFx. Renderer order
            /// therefore decides which reference each medal level uses, and eraMedalFxReferences
            /// needs at least as many entries as there are renderers. Slots in fxContinuousDatas
            /// that get no renderer keep a null FxRenderer, and RefreshEraMedalFx skips them.
            /// </summary>
            public static void SetupEraMedalFxs(Transform eraMedalTransform, int numberOfSupportedLevel, ref UIFxContinuousData[] fxContinuousDatas, DatatableElementReference[] eraMedalFxReferences)
            {
                UIFxRenderer[] fxRenderers = eraMedalTransform.GetComponentsInChildren<UIFxRenderer>();
                int fxRendererCount = ((fxRenderers != null) ? fxRenderers.Length : 0);
                // With no renderers, fxContinuousDatas is left as it was, even if it is null.
                if (fxRendererCount <= 0)
                {
                    return;
                }
                // A null array counts as length 0. Array.Resize then allocates a new array of
                // numberOfSupportedLevel entries, keeping any existing entries that still fit.
                if ((fxContinuousDatas?.Length ?? 0) != numberOfSupportedLevel)
                {
                    Array.Resize(ref fxContinuousDatas, numberOfSupportedLevel);
                }
                for (int i = 0; i < fxRendererCount; i++)
                {
                    UIFxRenderer fxRenderer = fxRenderers[i];
                    // The renderer is loaded before a definition reference is assigned to it.
                    fxRenderer.LoadIfNecessary();
                    // Taken by ref so that InitializeStaticStrings changes the array element
                    // itself, and the reference passed to SetUIFxDefinitionReference below is the
                    // initialized one.
                    ref DatatableElementReference fxReference = ref eraMedalFxReferences[i];
                    if (StaticString.IsNullOrEmpty(fxReference.ElementName))
                    {
                        fxReference.InitializeStaticStrings();
                    }
                    fxReference.GetDatatableElement<UIFxDefinition>();
                    fxRenderer.SetUIFxDefinitionReference(ref eraMedalFxReferences[i]);
                    // Replaces the whole entry, so IsPlayingFx goes back to its default of false
                    // for every renderer that is set up again.
                    fxContinuousDatas[i] = new UIFxContinuousData
                    {
                        FxRenderer = fxRenderer
                    };
                }
            }

            /// <summary>
            /// Lets at most one medal effect play: the one at index clampedLevel - 1, and only
            /// while the current turn equals the turn that level was unlocked. Every other renderer
            /// is stopped through FXUtils.StartOrStopFX, which keeps IsPlayingFx in step. Example:
            /// with three effects, level 2 and unlockTurns[1] equal to the current turn, index 1
            /// plays and indices 0 and 2 stop. On the next turn all three stop.
            /// </summary>
            public static void RefreshEraMedalFx(int level, int[] unlockTurns, ref UIFxContinuousData[] fxContinuousDatas)
            {
                int fxCount = fxContinuousDatas?.Length ?? 0;
                if (fxCount <= 0)
                {
                    return;
                }
                // A level above the effect count targets the last slot. At level 0, clampedLevel -
                // 1 is -1, so no index matches, and the index test comes first so unlockTurns is
                // never read.
                int clampedLevel = Mathf.Clamp(level, 0, fxCount);
                for (int i = 0; i < fxCount; i++)
                {
                    // Taken by ref so the IsPlayingFx update from StartOrStopFX is stored back in
                    // the caller's array.
                    ref UIFxContinuousData fxContinuousData = ref fxContinuousDatas[i];
                    if (!(fxContinuousData.FxRenderer == null))
                    {
                        bool startFX = i == clampedLevel - 1 && unlockTurns[level - 1] == Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.CurrentTurn;
                        FXUtils.StartOrStopFX(fxContinuousData.FxRenderer, startFX, ref fxContinuousData.IsPlayingFx);
                    }
                }
            }
        }

        /// <summary>
        /// Battle-screen decisions built from a PresentationBattle, the per-unit
        /// BattleReportUnitInfo and the battle order data in BattleReportSnapshot.
        /// </summary>
        public static class MilitaryForce
        {
            /// <summary>
            /// Needs a contender round with a playing empire set and a unit that is alive with
            /// health above zero. When the local empire is playing, its own units show feedback
            /// once their turn is finished, and every other empire's unit always shows it. When
            /// another empire is playing, non-local units show it once their turn is finished, and
            /// local units always show it.
            /// </summary>
            public static bool ShouldShowUnitPlayedFeedback(ref BattleReportUnitInfo battleReportUnitInfo, PresentationBattle presentationBattle)
            {
                if (presentationBattle == null)
                {
                    return false;
                }
                if (presentationBattle.CurrentBattleState != PresentationBattleStatus.ContenderRound)
                {
                    return false;
                }
                if (presentationBattle.CurrentPlayingEmpireIndex < 0)
                {
                    return false;
                }
                if (battleReportUnitInfo.IsDead || battleReportUnitInfo.HealthRatio <= FixedPoint.Zero)
                {
                    return false;
                }
                int empireIndex = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
                if (presentationBattle.CurrentPlayingEmpireIndex == empireIndex)
                {
                    if (battleReportUnitInfo.EmpireIndex == empireIndex)
                    {
                        return battleReportUnitInfo.IsTurnFinished;
                    }
                }
                else if (battleReportUnitInfo.EmpireIndex != empireIndex)
                {
                    return battleReportUnitInfo.IsTurnFinished;
                }
                return true;
            }

            /// <summary>
            /// True only for a completed order on a unit of the empire currently playing a
            /// contender round. A null battle returns false.
            /// </summary>
            public static bool ShouldShowUnitIsLockedFeedback(ref BattleReportUnitInfo battleReportUnitInfo, BattleOrderStatus battleOrderStatus, PresentationBattle presentationBattle)
            {
                if (battleOrderStatus != BattleOrderStatus.Completed)
                {
                    return false;
                }
                if (presentationBattle == null)
                {
                    return false;
                }
                if (presentationBattle.CurrentBattleState != PresentationBattleStatus.ContenderRound)
                {
                    return false;
                }
                if (presentationBattle.CurrentPlayingEmpireIndex < 0)
                {
                    return false;
                }
                if (presentationBattle.CurrentPlayingEmpireIndex != battleReportUnitInfo.EmpireIndex)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// A negative LockedByBattleOrderIndex means the unit is not locked by any order.
            /// Otherwise the index selects an entry in BattleReportSnapshot's BattleOrderInfo.Data.
            /// </summary>
            public static BattleOrderStatus GetBattleUnitCurrentBattleOrderStatus(ref BattleReportUnitInfo battleReportUnitInfo)
            {
                if (battleReportUnitInfo.LockedByBattleOrderIndex < 0)
                {
                    return BattleOrderStatus.None;
                }
                return Cyrotor.Mercury.Interop.Snapshots.BattleReportSnapshot.PresentationData.BattleOrderInfo.Data[battleReportUnitInfo.LockedByBattleOrderIndex].BattleOrderStatus;
            }

            /// <summary>
            /// Same battle and empire checks as ShouldShowUnitIsLockedFeedback, but it needs an
            /// order still in Setup with a type other than None. For one status value, at most one
            /// of the two methods can return true. This method does not test presentationBattle for
            /// null before reading it.
            /// </summary>
            public static bool ShouldShowBattleUnitCurrentOrderType(ref BattleReportUnitInfo battleReportUnitInfo, BattleOrderType battleOrderType, BattleOrderStatus battleOrderStatus, PresentationBattle presentationBattle)
            {
                if (battleOrderType == BattleOrderType.None)
                {
                    return false;
                }
                if (battleOrderStatus != BattleOrderStatus.Setup)
                {
                    return false;
                }
                if (presentationBattle.CurrentBattleState != PresentationBattleStatus.ContenderRound)
                {
                    return false;
                }
                if (presentationBattle.CurrentPlayingEmpireIndex < 0)
                {
                    return false;
                }
                if (presentationBattle.CurrentPlayingEmpireIndex != battleReportUnitInfo.EmpireIndex)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Same lookup as GetBattleUnitCurrentBattleOrderStatus, returning the order's type
            /// instead. An unlocked unit gives None.
            /// </summary>
            public static BattleOrderType GetBattleUnitCurrentBattleOrderType(ref BattleReportUnitInfo battleReportUnitInfo)
            {
                if (battleReportUnitInfo.LockedByBattleOrderIndex < 0)
                {
                    return BattleOrderType.None;
                }
                return Cyrotor.Mercury.Interop.Snapshots.BattleReportSnapshot.PresentationData.BattleOrderInfo.Data[battleReportUnitInfo.LockedByBattleOrderIndex].BattleOrderType;
            }

            /// <summary>
            /// Any role other than Attacker or Defender gives ArmyFlags.None.
            /// </summary>
            public static ArmyFlags GetRoleArmyFlags(BattleGroupRoleType battleGroupRoleType, PresentationBattle presentationBattle)
            {
                if (battleGroupRoleType == BattleGroupRoleType.Attacker)
                {
                    return presentationBattle.Attacker.ArmyFlags;
                }
                if (battleGroupRoleType == BattleGroupRoleType.Defender)
                {
                    return presentationBattle.Defender.ArmyFlags;
                }
                return ArmyFlags.None;
            }

            /// <summary>
            /// A -1 in an output means the value was not computed. If the besieger's contender has
            /// no SiegeEngines participant with a valid GUID, an error is logged and all four
            /// outputs stay -1. The current count is the number of unit infos (0 when null), and
            /// the maximum is the besieger empire's ArmyMaximumSize truncated to int. Gain and
            /// turns come from MathsUtils.ComputeNetDetails only when there is room for more
            /// engines and both SiegeWorksNet and SiegeWorksMax are positive. Example: a maximum of
            /// 4 with 4 engines present leaves both at -1.
            /// </summary>
            public static void GetSiegeEnginesInfo(ref SiegeInfo siegeInfo, ref EmpireInfo besiegerEmpireInfo, PresentationBattle presentationBattle, out int currentNumberOfSiegeEngines, out int maxNumberOfSiegeEngines, out int numberOfSiegeEnginesGain, out int numberOfTurnsBeforeNextSiegeEngine)
            {
                currentNumberOfSiegeEngines = -1;
                maxNumberOfSiegeEngines = -1;
                numberOfSiegeEnginesGain = -1;
                numberOfTurnsBeforeNextSiegeEngine = -1;
                int contenderIndex = presentationBattle.GetContenderIndex(siegeInfo.BesiegerEmpireIndex);
                // Taken by ref into the battle's contender array, using the index
                // GetContenderIndex returned for the besieger.
                ref PresentationBattleContender besiegerContender = ref presentationBattle.Contenders.Data[contenderIndex];
                if (!besiegerContender.TryGetParticipantType(ParticipantType.SiegeEngines, out var participantInfo) || !participantInfo.ParticipantGUID.IsValid)
                {
                    Diagnostics.LogError("Couldn't Find SiegeEngines Participant for the Besieger Contender Empire Index {0}", siegeInfo.BesiegerEmpireIndex);
                    return;
                }
                currentNumberOfSiegeEngines = participantInfo.BattleReportUnitInfos?.Length ?? 0;
                maxNumberOfSiegeEngines = (int)besiegerEmpireInfo.ArmyMaximumSize;
                if (maxNumberOfSiegeEngines - currentNumberOfSiegeEngines > 0 && siegeInfo.SiegeWorksNet > FixedPoint.Zero && siegeInfo.SiegeWorksMax > FixedPoint.Zero)
                {
                    MathsUtils.ComputeNetDetails(siegeInfo.SiegeWorksNet, siegeInfo.SiegeWorksStock, siegeInfo.SiegeWorksMax, out numberOfSiegeEnginesGain, out numberOfTurnsBeforeNextSiegeEngine);
                }
            }

            /// <summary>
            /// Uses int.MinValue, not -1, as its "not computed" marker. The militia participant is
            /// looked for on the defender's contender first, then on the besieger's. If neither has
            /// one, or its GUID is invalid, all outputs stay int.MinValue. The maximum comes from
            /// the militia's own empire, which can be neither the besieger nor the defender.
            /// </summary>
            public static void GetMilitiaFatigueInfo(ref SiegeInfo siegeInfo, PresentationBattle presentationBattle, out int currentNumberOfMilitiaUnits, out int maxNumberOfMilitiaUnit, out int numberOfMilitiaUnitsLostToNextFatigue, out int numberOfTurnsBeforeNextMilitiaFatigue)
            {
                currentNumberOfMilitiaUnits = int.MinValue;
                maxNumberOfMilitiaUnit = int.MinValue;
                numberOfMilitiaUnitsLostToNextFatigue = int.MinValue;
                numberOfTurnsBeforeNextMilitiaFatigue = int.MinValue;
                int besiegerContenderIndex = presentationBattle.GetContenderIndex(siegeInfo.BesiegerEmpireIndex);
                ref PresentationBattleContender besiegerContender = ref presentationBattle.Contenders.Data[besiegerContenderIndex];
                int defenderContenderIndex = presentationBattle.GetContenderIndex(siegeInfo.DefenderEmpireIndex);
                ref PresentationBattleContender defenderContender = ref presentationBattle.Contenders.Data[defenderContenderIndex];
                // With &&, the besieger lookup runs only when the defender has no militia, and it
                // then overwrites militiaParticipantInfo.
                if (!defenderContender.TryGetParticipantType(ParticipantType.Militia, out var militiaParticipantInfo) && !besiegerContender.TryGetParticipantType(ParticipantType.Militia, out militiaParticipantInfo))
                {
                    return;
                }
                if (!militiaParticipantInfo.ParticipantGUID.IsValid)
                {
                    return;
                }
                // Indexed by the militia participant's own EmpireIndex in GameSnapshot, not by
                // either siege side.
                ref EmpireInfo militiaEmpireInfo = ref Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.EmpireInfo[militiaParticipantInfo.EmpireIndex];
                currentNumberOfMilitiaUnits = militiaParticipantInfo.BattleReportUnitInfos?.Length ?? 0;
                maxNumberOfMilitiaUnit = (int)militiaEmpireInfo.ArmyMaximumSize;
                // Loss and turns are computed only when militia units exist and fatigue is
                // building. The net is passed negated, and the cap is the static
                // SiegeInfo.MilitiaFatigueMax rather than a per-siege value.
                if (currentNumberOfMilitiaUnits > 0 && siegeInfo.MilitiaFatigueNet > FixedPoint.Zero)
                {
                    MathsUtils.ComputeNetDetails(-siegeInfo.MilitiaFatigueNet, siegeInfo.MilitiaFatigueStock, SiegeInfo.MilitiaFatigueMax, out numberOfMilitiaUnitsLostToNextFatigue, out numberOfTurnsBeforeNextMilitiaFatigue);
                }
            }

            /// <summary>
            /// All outputs stay false or None for a null battle. Otherwise BattleActionsUtils fills
            /// the deploy failure flags for this participant.
            /// </summary>
            public static void GetDeployUnitInfo(PresentationBattle presentationBattle, ref ParticipantInfo participantInfo, out bool showLockedSpawn, out bool showDeployUnitButton, out UIBattleActionsFailureFlags deployUnitFailureFlags)
            {
                showLockedSpawn = false;
                showDeployUnitButton = false;
                deployUnitFailureFlags = UIBattleActionsFailureFlags.None;
                if (presentationBattle == null)
                {
                    return;
                }
                BattleActionsUtils.FillBattleParticipantReinforcementFailureFlags(presentationBattle, ref participantInfo, UIBattleActionsType.DeployUnit, ref deployUnitFailureFlags);
                // Exact equality, not a bit test: the locked spawn shows only when LockCounter is
                // the sole flag or is paired with InCombat alone. Any other extra flag turns it
                // off.
                showLockedSpawn = deployUnitFailureFlags == UIBattleActionsFailureFlags.LockCounter || deployUnitFailureFlags == (UIBattleActionsFailureFlags.LockCounter | UIBattleActionsFailureFlags.InCombat);
                // The button shows only when no hiding flag is set and the locked spawn is not
                // shown, so the two outputs are never both true. Example: LockCounter | InCombat
                // gives a locked spawn of true and a button of false.
                showDeployUnitButton = (deployUnitFailureFlags & BattleActionsUtils.DeployReinforcementUnitHidingFailureFlags) == 0 && !showLockedSpawn;
            }

            /// <summary>
            /// Returns Self for the local empire's own entities. If the local empire has a role in
            /// this battle, an entity in the same role is an Ally and any other is an Enemy.
            /// Otherwise the entity's side army flags decide through
            /// GameUtils.GetEmpireDiplomaticAttitude.
            /// </summary>
            public static Cyrotor.UI.UIMapper GetBattleEntityDiplomaticAttitude(int entityEmpireIndex, BattleGroupRoleType entityBattleGroupRole, PresentationBattle presentationBattle)
            {
                byte empireIndex = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
                if (entityEmpireIndex == empireIndex)
                {
                    return Cyrotor.Mercury.UI.Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(UIDiplomaticAttitude.Self);
                }
                if (presentationBattle.GetRoleFor(empireIndex) != BattleGroupRoleType.None)
                {
                    if (presentationBattle.GetRoleFor(empireIndex) == entityBattleGroupRole)
                    {
                        return Cyrotor.Mercury.UI.Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(UIDiplomaticAttitude.Ally);
                    }
                    return Cyrotor.Mercury.UI.Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(UIDiplomaticAttitude.Enemy);
                }
                // Any role other than Attacker, including None, takes the defender's flags.
                ArmyFlags entityBattleArmyFlags = ArmyFlags.None;
                if (entityBattleGroupRole == BattleGroupRoleType.Attacker)
                {
                    entityBattleArmyFlags = presentationBattle.Attacker.ArmyFlags;
                }
                else
                {
                    entityBattleArmyFlags = presentationBattle.Defender.ArmyFlags;
                }
                return Utils.GameUtils.GetEmpireDiplomaticAttitude(entityEmpireIndex, entityBattleArmyFlags);
            }

            /// <summary>
            /// True if any preview in the controller has valid attacker and defender GUIDs, is in
            /// Delay, Loading or Preview status, was started by the local empire, and covers the
            /// tile. Null previews are skipped. The count is read once before the loop.
            /// </summary>
            public static bool IsTileInsideValidBattlePreview(int tileIndex)
            {
                int count = Cyrotor.Mercury.Presentation.Presentation.PresentationBattlePreviewController.BattlePreviews.Count;
                for (int i = 0; i < count; i++)
                {
                    PresentationBattlePreview presentationBattlePreview = Cyrotor.Mercury.Presentation.Presentation.PresentationBattlePreviewController.BattlePreviews[i];
                    if (presentationBattlePreview == null || !presentationBattlePreview.AttackerGUID.IsValid || !presentationBattlePreview.DefenderGUID.IsValid)
                    {
                        continue;
                    }
                    var currentStatus = presentationBattlePreview.CurrentStatus;
                    if ((currentStatus == PresentationBattlePreview.Status.Delay || currentStatus == PresentationBattlePreview.Status.Loading || currentStatus == PresentationBattlePreview.Status.Preview) && presentationBattlePreview.AttackerEmpireIndex == Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex && presentationBattlePreview.IsTileInsideBattlePreviewArea(tileIndex))
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Tile and Mouvable targets share the District tag. Unset, None and any value not
            /// listed log an error and return StaticString.Empty.
            /// </summary>
            public static StaticString GetBombardTargetEntityTypeTag(BombardTargetEntityType bombardTargetEntityType)
            {
                switch (bombardTargetEntityType)
                {
                    case BombardTargetEntityType.Army:
                        return StyleAdditionalTagsIdentifiers.Army;
                    case BombardTargetEntityType.Tile:
                    case BombardTargetEntityType.Mouvable:
                        return StyleAdditionalTagsIdentifiers.District;
                    case BombardTargetEntityType.Squadron:
                        return StyleAdditionalTagsIdentifiers.Squadron;
                    case BombardTargetEntityType.Unit:
                        return StyleAdditionalTagsIdentifiers.Unit;
                    case BombardTargetEntityType.Unset:
                    case BombardTargetEntityType.None:
                        Diagnostics.LogError("We should not ask a style tag for an invalid BombardTargetEntityType.");
                        return StaticString.Empty;
                    default:
                        Diagnostics.LogError(((object)bombardTargetEntityType).GetType().Name + " value: '" + bombardTargetEntityType.ToString() + "' is not handled and it should be!");
                        return StaticString.Empty;
                }
            }
        }

        /// <summary>
        /// The constants hold sandbox state names. The switches in GetSlotGameClientState and
        /// GetUIPlayerStatus compare a state type's Name against these same literal strings, so a
        /// state whose type name is not listed falls into those methods' fallback branches.
        /// </summary>
        public static class Multiplayer
        {
            public const string SandboxState_AutoSave = "SandboxState_AutoSave";

            public const string SandboxState_Bootstrapper = "SandboxState_Bootstrapper";

            public const string SandboxState_GameOver = "SandboxState_GameOver";

            public const string SandboxState_LoadGameSaveDescriptor = "SandboxState_LoadGameSaveDescriptor";

            public const string SandboxState_LoadGameSaveDescriptorTogether = "SandboxState_LoadGameSaveDescriptorTogether";

            public const string SandboxState_NetworkDesynchronized = "SandboxState_NetworkDesynchronized";

            public const string SandboxState_NetworkDump = "SandboxState_NetworkDump";

            public const string SandboxState_NetworkSynchronization = "SandboxState_NetworkSynchronization";

            public const string SandboxState_Rehost_ElectAuthority = "SandboxState_Rehost_ElectAuthority";

            public const string SandboxState_Rehost_Failed = "SandboxState_Rehost_Failed";

            public const string SandboxState_Rehost_Finalize = "SandboxState_Rehost_Finalize";

            public const string SandboxState_Rehost_Synchronize = "SandboxState_Rehost_Synchronize";

            public const string SandboxState_ScenarioEditionBegin = "SandboxState_ScenarioEditionBegin";

            public const string SandboxState_ScenarioEditionMain = "SandboxState_ScenarioEditionMain";

            public const string SandboxState_TurnBegin = "SandboxState_TurnBegin";

            public const string SandboxState_TurnEnd = "SandboxState_TurnEnd";

            public const string SandboxState_TurnEnded = "SandboxState_TurnEnded";

            public const string SandboxState_TurnFinish = "SandboxState_TurnFinish";

            public const string SandboxState_TurnFinished = "SandboxState_TurnFinished";

            public const string SandboxState_TurnMain = "SandboxState_TurnMain";

            public const string SandboxState_WaitingForLocalPresentation = "SandboxState_WaitingForLocalPresentation";

            public const string SandboxState_WaitingForRemotePresentations = "SandboxState_WaitingForRemotePresentations";

            /// <summary>
            /// Set by InitializeStatics and cleared by ReleaseStatics. Every slot query below reads
            /// it.
            /// </summary>
            private static ISessionService sessionService;


            public static void InitializeStatics()
            {
                sessionService = Cyrotor.Framework.Services.GetService<ISessionService>();
            }

            public static void ReleaseStatics()
            {
                sessionService = null;
            }

            /// <summary>
            /// Assumes the active session is a Cyrotor.Mercury.Session.Session and that slotIndex
            /// is within its Slots.
            /// </summary>
            public static SessionSlot GetSessionSlot(int slotIndex)
            {
                return ((object)sessionService.Session as Cyrotor.Mercury.Session.Session).Slots[slotIndex];
            }

            /// <summary>
            /// Looks up the palette entry through the slot's ColorIndex before the switch, so even
            /// EmpireColor.None needs a valid slot and color index. None and any unlisted value
            /// give Color.clear.
            /// </summary>
            public static Color GetSessionSlotColor(int slotIndex, EmpireColor color)
            {
                Cyrotor.Mercury.Session.Session session = (object)sessionService.Session as Cyrotor.Mercury.Session.Session;
                SessionSlot sessionSlot = session.Slots[slotIndex];
                Cyrotor.Mercury.Data.PaletteColor paletteColor = session.GetCurrentPalette().MajorEmpiresColors[sessionSlot.ColorIndex];
                switch (color)
                {
                    case EmpireColor.None:
                        return Color.clear;
                    case EmpireColor.Primary:
                        return paletteColor.PrimaryColor;
                    case EmpireColor.Secondary:
                        return paletteColor.SecondaryColor;
                    case EmpireColor.Tertiary:
                        return paletteColor.TertiaryColor;
                    default:
                        return Color.clear;
                }
            }

            /// <summary>
            /// Reads the session metadata string "gcs" and takes the character at slotIndex.
            /// Missing or empty metadata gives Unknown. A non-human slot returns None before its
            /// character is read. The characters map as follows: 'z' and 'd' to Closed; 'r', 's'
            /// and 'w' to Connecting; 'h' to Host; 'x' to Disconnected. For 'p', the answer comes
            /// from that player's replicated sandbox state. Any other character logs an error and
            /// returns Unknown.
            /// </summary>
            public static UIGameClientState GetSlotGameClientState(int slotIndex)
            {
                Cyrotor.Mercury.Session.Session session = (object)sessionService.Session as Cyrotor.Mercury.Session.Session;
                string metadata = ((IMetadataReader)session.Metadata).GetMetadata("gcs", string.Empty);
                if (string.IsNullOrEmpty(metadata))
                {
                    return UIGameClientState.Unknown;
                }
                SessionSlot sessionSlot = session.Slots[slotIndex];
                if (!sessionSlot.IsHuman)
                {
                    return UIGameClientState.None;
                }
                char gameClientStateChar = metadata[slotIndex];
                switch (gameClientStateChar)
                {
                    case 'z':
                    case 'd':
                        return UIGameClientState.Closed;
                    case 'r':
                        return UIGameClientState.Connecting;
                    // With no enabled sandbox snapshot data, the player is treated as Connecting.
                    // Otherwise the first replicated entry whose NetworkIdentifier matches the
                    // slot's assigned user decides the state. If no entry matches, the result is
                    // also Connecting.
                    case 'p':
                        {
                            if (Cyrotor.Mercury.Interop.Snapshots.SandboxSnapshot == null || !Cyrotor.Mercury.Interop.Snapshots.SandboxSnapshot.Enabled || Cyrotor.Mercury.Interop.Snapshots.SandboxSnapshot.PresentationData == null)
                            {
                                return UIGameClientState.Connecting;
                            }
                            SandboxSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.SandboxSnapshot.PresentationData;
                            for (int i = 0; i < presentationData.RemoteSandboxReplicatedDataCount; i++)
                            {
                                ref RemoteSandboxReplicatedData replicatedData = ref presentationData.RemoteSandboxReplicatedData[i];
                                // A slot with no assigned user never matches an entry, so it ends
                                // in Connecting after the loop.
                                if (sessionSlot.AssignedUser == null || replicatedData.NetworkIdentifier != sessionSlot.AssignedUser.NetworkIdentifier || replicatedData.SandboxStateType == null)
                                {
                                    continue;
                                }
                                string sandboxStateName = replicatedData.SandboxStateType.Name;
                                if (sandboxStateName != null)
                                {
                                    switch (sandboxStateName)
                                    {
                                        case "SandboxState_Bootstrapper":
                                        case "SandboxState_WaitingForLocalPresentation":
                                            return UIGameClientState.Connecting;
                                        case "SandboxState_WaitingForRemotePresentations":
                                            // A player who is already waiting for the other
                                            // presentations gets None rather than Connecting or
                                            // InGame.
                                            return UIGameClientState.None;
                                        case "SandboxState_AutoSave":
                                        case "SandboxState_GameOver":
                                        case "SandboxState_NetworkDesynchronized":
                                        case "SandboxState_NetworkDump":
                                        case "SandboxState_NetworkSynchronization":
                                        case "SandboxState_Rehost_Failed":
                                        case "SandboxState_Rehost_Synchronize":
                                        case "SandboxState_Rehost_ElectAuthority":
                                        case "SandboxState_Rehost_Finalize":
                                        case "SandboxState_ScenarioEditionBegin":
                                        case "SandboxState_ScenarioEditionMain":
                                        case "SandboxState_TurnBegin":
                                        case "SandboxState_TurnMain":
                                        case "SandboxState_TurnFinish":
                                        case "SandboxState_TurnFinished":
                                        case "SandboxState_TurnEnd":
                                        case "SandboxState_TurnEnded":
                                            return UIGameClientState.InGame;
                                    }
                                }
                                // Also reached for the two LoadGameSaveDescriptor states, because
                                // this switch does not list them. They log a warning and report
                                // Connecting.
                                Diagnostics.LogWarning("Current Sandbox State:'" + presentationData.RemoteSandboxReplicatedData[i].SandboxStateType.Name + "' is not handled, please handle it.");
                                return UIGameClientState.Connecting;
                            }
                            return UIGameClientState.Connecting;
                        }
                    case 'h':
                        return UIGameClientState.Host;
                    case 's':
                        return UIGameClientState.Connecting;
                    case 'w':
                        return UIGameClientState.Connecting;
                    case 'x':
                        return UIGameClientState.Disconnected;
                    default:
                        Diagnostics.LogError("Unhandled char '" + gameClientStateChar + "' in the GameClientStates metada, check UpdateGameClientState in GameServer.cs for new chars to handle.");
                        return UIGameClientState.Unknown;
                }
            }

            /// <summary>
            /// Returns None until GameSnapshot has been refreshed since the start, and for dead
            /// empires. Empires not controlled by a human report from EmpireInfo alone, with
            /// InBattle checked before Ready and Ready before Playing. For human empires, the
            /// status comes from the first replicated sandbox entry matching the slot's assigned
            /// user. If no entry matches, the result is None.
            /// </summary>
            public static UIPlayerStatus GetUIPlayerStatus(int empireIndex)
            {
                if (!Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.HasBeenRefreshedSinceStarted)
                {
                    return UIPlayerStatus.None;
                }
                ref EmpireInfo empireInfo = ref Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex];
                if (!empireInfo.IsAlive)
                {
                    return UIPlayerStatus.None;
                }
                if (!empireInfo.IsControlledByHuman)
                {
                    if (empireInfo.IsInBattle)
                    {
                        return UIPlayerStatus.InBattle;
                    }
                    if (empireInfo.IsReady)
                    {
                        return UIPlayerStatus.Ready;
                    }
                    return UIPlayerStatus.Playing;
                }
                // The empire index is used directly as the session slot index, so this relies on
                // empire and slot numbering being the same.
                SessionSlot sessionSlot = GetSessionSlot(empireIndex);
                SandboxSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.SandboxSnapshot.PresentationData;
                for (int i = 0; i < presentationData.RemoteSandboxReplicatedDataCount; i++)
                {
                    if (sessionSlot.AssignedUser == null || presentationData.RemoteSandboxReplicatedData[i].NetworkIdentifier != sessionSlot.AssignedUser.NetworkIdentifier || presentationData.RemoteSandboxReplicatedData[i].SandboxStateType == null)
                    {
                        continue;
                    }
                    string sandboxStateName = presentationData.RemoteSandboxReplicatedData[i].SandboxStateType.Name;
                    if (sandboxStateName != null)
                    {
                        switch (sandboxStateName)
                        {
                            // During the main turn state, human players get the same InBattle,
                            // Ready and Playing order as the other empires.
                            case "SandboxState_TurnMain":
                                if (empireInfo.IsInBattle)
                                {
                                    return UIPlayerStatus.InBattle;
                                }
                                if (empireInfo.IsReady)
                                {
                                    return UIPlayerStatus.Ready;
                                }
                                return UIPlayerStatus.Playing;
                            case "SandboxState_TurnFinish":
                            case "SandboxState_TurnFinished":
                            case "SandboxState_TurnEnd":
                                return UIPlayerStatus.EndTurnRequested;
                            case "SandboxState_TurnEnded":
                            case "SandboxState_NetworkDump":
                            case "SandboxState_NetworkSynchronization":
                            case "SandboxState_AutoSave":
                            case "SandboxState_TurnBegin":
                                // Maps TurnEnded, the network dump and synchronization states,
                                // AutoSave and TurnBegin to PendingRemainingResources.
                                return UIPlayerStatus.PendingRemainingResources;
                            case "SandboxState_Rehost_Synchronize":
                            case "SandboxState_Rehost_ElectAuthority":
                            case "SandboxState_Rehost_Finalize":
                                // Every rehost state except Rehost_Failed shows Rehosting.
                                // Rehost_Failed falls into the None group below.
                                return UIPlayerStatus.Rehosting;
                            case "SandboxState_NetworkDesynchronized":
                            case "SandboxState_Rehost_Failed":
                            case "SandboxState_GameOver":
                            case "SandboxState_ScenarioEditionBegin":
                            case "SandboxState_ScenarioEditionMain":
                            case "SandboxState_Bootstrapper":
                            case "SandboxState_WaitingForLocalPresentation":
                            case "SandboxState_WaitingForRemotePresentations":
                                return UIPlayerStatus.None;
                            case "SandboxState_LoadGameSaveDescriptor":
                            case "SandboxState_LoadGameSaveDescriptorTogether":
                                return UIPlayerStatus.None;
                        }
                    }
                    // A state name not listed above logs an error and gives None, the same result
                    // as the listed non-turn states.
                    Diagnostics.LogError("Unhandled SandboxState: '" + presentationData.RemoteSandboxReplicatedData[i].SandboxStateType.Name + "'. Please handle it correctly.");
                    return UIPlayerStatus.None;
                }
                return UIPlayerStatus.None;
            }

            /// <summary>
            /// Only Ready, InBattle and Rehosting have an image. Any value not listed logs an error
            /// and returns false.
            /// </summary>
            public static bool PlayerStatusShouldHaveImage(UIPlayerStatus playerStatus)
            {
                switch (playerStatus)
                {
                    case UIPlayerStatus.Ready:
                    case UIPlayerStatus.InBattle:
                    case UIPlayerStatus.Rehosting:
                        return true;
                    case UIPlayerStatus.None:
                    case UIPlayerStatus.Playing:
                    case UIPlayerStatus.EndTurnRequested:
                    case UIPlayerStatus.PendingRemainingResources:
                        return false;
                    default:
                        Diagnostics.LogError("Unhandled " + typeof(UIPlayerStatus).Name + " value'" + playerStatus.ToString() + "'. Please handle it!");
                        return false;
                }
            }
        }
    }
}
