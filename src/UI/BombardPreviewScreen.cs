/*
 * Builds the bombardment preview window that appears while the current cursor carries a valid
 * bombard preview, showing the bombarding side, the defending entities, a title and a strength
 * comparison. When the screen begins showing it copies the cursor's BombardPreviewInfo, and each
 * Refresh passes that one struct by reference through the title, the bombarding-side card, the
 * defender list and the strength gauge, then gives every panel the same height. The bombarding
 * side is drawn by one of two cards: a single-unit card when exactly one unit GUID is involved, or
 * a military-force card that summarises an army or squadron and counts its units per class. Child
 * cards are bound after the base PostLoad and unbound before the base PreUnload, and the per-class
 * counter dictionary of the military-force card lives between those two calls.
 */
using Cyrotor.Extensions;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Interop.AI;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles.Scene;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class BombardPreviewScreen : GameWindow
    {
        [SerializeField]
        BlurBackgroundWidget backgroundBlur;
        [SerializeField]
        UITransform content;
        [SerializeField]
        UILabel bombardTitle;
        [SerializeField]
        BombardPreviewScreen_AttackerUnitCard attackerUnitCard;
        [SerializeField]
        BombardPreviewScreen_AttackerMilitaryForceCard attackerMilitaryForceCard;
        [SerializeField]
        BombardPreviewScreen_DefenderEntities defenderEntities;
        [SerializeField]
        BattleScreen_StrengthGauge strengthGauge;
        [SerializeField]
        UILabel strengthLabel;

        /// <summary>
        /// Snapshot of the cursor's preview, taken in OnBeginShow and reset to default in
        /// OnBeginHide; every Refresh step reads it from here rather than from the cursor.
        /// </summary>
        private BombardPreviewInfo bombardPreviewInfo = default;

        protected override Boolean IsReadyForShowing()
        {
            if (!base.IsReadyForShowing())
                return false;

            // The window may only show while the active cursor exposes a bombard preview;
            // OnBeginShow depends on this check because it casts the cursor with 'as' and
            // dereferences the result without a null test.
            if (!(Presentation.Presentation.PresentationCursorController.CurrentCursor is Presentation.ICursorWithBombardPreview cursorWithBombardPreview))
                return false;

            return cursorWithBombardPreview.BombardPreviewInfo.IsValid;
        }

        protected override IEnumerator PostLoad()
        {
            // Base loading runs first so the child cards bind their stat items on a loaded window;
            // PreUnload releases in the reverse order.
            yield return base.PostLoad();
            this.attackerUnitCard.PostLoad();
            this.attackerMilitaryForceCard.PostLoad();
            this.defenderEntities.PostLoad();
        }

        protected override void PreUnload()
        {
            this.attackerUnitCard.PreUnload();
            this.attackerMilitaryForceCard.PreUnload();
            this.defenderEntities.PreUnload();
            base.PreUnload();
        }

        protected override void OnBeginShow(Boolean instant)
        {
            base.OnBeginShow(instant);

            var cursorWithBombardPreview = (Presentation.Presentation.PresentationCursorController.CurrentCursor as Presentation.ICursorWithBombardPreview);
            this.bombardPreviewInfo = cursorWithBombardPreview.BombardPreviewInfo;
        }

        protected override void OnBeginHide(Boolean instant)
        {
            base.OnBeginHide(instant);
            this.bombardPreviewInfo = default;
            // Passing true to the defender list drops its items when the window hides, so the next
            // preview starts from an empty list.
            this.defenderEntities.ClearDefenderEntityItems(true);
        }

        protected override void Refresh()
        {
            base.Refresh();

            // An invalid preview leaves every widget showing whatever it showed before.
            if (!this.bombardPreviewInfo.IsValid)
                return;

            this.RefreshBombardmentName(ref this.bombardPreviewInfo);
            this.RefreshAttacker(ref this.bombardPreviewInfo);
            this.RefreshDefender(ref this.bombardPreviewInfo);
            this.RefreshStrengthGauge(ref this.bombardPreviewInfo);
            // Must run after RefreshAttacker, because it reads which card that step made visible
            // to decide whose height to measure.
            this.RefreshHeightAndDefenderGhostItems();
        }

        private void RefreshBombardmentName(ref BombardPreviewInfo bombardPreviewInfo)
        {
            // When the action type has no UI mapper, the title still renders, using error text
            // that names the enum type and value.
            String damageActionTypeTitle = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(bombardPreviewInfo.DamageActionType)?.Title ?? Utils.TextUtils.ErrorText($"Missing UIMapper for enum: '{bombardPreviewInfo.DamageActionType.GetType().Name}' value: '{bombardPreviewInfo.DamageActionType.ToString()}'");

            ref TileInfo centerTileInfo = ref Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Data[bombardPreviewInfo.CenterTileIndex];
            ref TerritoryInfo territoryInfo = ref Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[centerTileInfo.TerritoryIndex];

            // Default settlement is the one owning the centre tile's territory; a siege battle
            // below may replace it.
            SimulationEntityGUID settlementGuid = (SimulationEntityGUID)territoryInfo.SettlementGUID;

            String territoryNameToDisplay = String.Empty;
            Color territoryColorToDisplay = Color.clear;

            // Three title cases: a battle on the tile (name built from the battle, uncoloured), a
            // district tile in a territory with a settlement (settlement name in its owner's
            // primary colour), or otherwise the territory name in its owner's colour.
            if (bombardPreviewInfo.TargetingABattle)
            {
                var bonusWorldPosition = new WorldPosition(bombardPreviewInfo.CenterTileIndex);
                var battle = Presentation.Presentation.PresentationBattleReportController.GetBattleAt(bonusWorldPosition);
                bool battleWithSiege = battle.SiegeInfoIndex >= 0;

                // A negative SiegeInfoIndex means the battle is not a siege, so the territory's
                // own settlement GUID is kept.
                if (battleWithSiege)
                    settlementGuid = Snapshots.GameSnapshot.PresentationData.SiegeInfo[battle.SiegeInfoIndex].SettlementGuid;

                int settlementIndex = Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement((UInt64)settlementGuid);

                // Flags of both sides are OR-ed, so the name is treated as AI-involved if either
                // side carries the AIPlayer flag.
                bool attackingOrDefendingAsAI = (battle.Attacker.ArmyFlags | battle.Defender.ArmyFlags).HasFlag(ArmyFlags.AIPlayer);
                territoryNameToDisplay = Utils.GameUtils.MilitaryForce.GetLocalizedBattleName(centerTileInfo.TerritoryIndex, settlementIndex, battleWithSiege, attackingOrDefendingAsAI); //Even with attack on settlement, keep the territoryName
            }
            else if (Snapshots.GameSnapshot.PresentationData.GetDistrictIndexAt(bombardPreviewInfo.CenterTileIndex) >= 0 && settlementGuid.IsValid)
            {
                int settlementIndex = Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement((UInt64)settlementGuid);
                ref readonly SettlementInfo settlementInfo = ref Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[settlementIndex];
                territoryNameToDisplay = settlementInfo.EntityName.ToString();
                territoryColorToDisplay = Utils.GameUtils.GetEmpireColor(settlementInfo.EmpireIndex, EmpireColor.Primary, useAlternativeColor: false);
            }
            else
            {
                territoryNameToDisplay = Utils.GameUtils.GetTerritoryName(centerTileInfo.TerritoryIndex, EmpireColor.None);
                int empireIndex = territoryInfo.EmpireIndex;
                // Empire indices past the end of EmpireInfo are clamped to the last entry; with 8
                // empires, index 8 or higher becomes 7.
                if (territoryInfo.EmpireIndex >= Snapshots.GameSnapshot.PresentationData.EmpireInfo.Length)
                    empireIndex = Snapshots.GameSnapshot.PresentationData.EmpireInfo.Length - 1; //last empire is neutral
                territoryColorToDisplay = Utils.GameUtils.GetEmpireColor(empireIndex, EmpireColor.Primary, false);
            }

            //Fallback if no village/settlement/city/district exists here
            if (String.IsNullOrEmpty(territoryNameToDisplay) || Mercury.UI.Helpers.TextUtils.IsStringOnlySpaces(territoryNameToDisplay))
            {
                // An empty or spaces-only name gives a title with only the damage action title and
                // no location.
                bombardTitle.Text = Utils.TextUtils.Localize("%BombardmentPreviewName", damageActionTypeTitle);
            }
            else
            {
                // Color.clear marks "no colour chosen", which is how the battle case ends up with
                // an uncoloured name.
                string territoryNameToDisplayStylized = (territoryColorToDisplay != Color.clear) ? Utils.TextUtils.ColorizeText(territoryNameToDisplay, territoryColorToDisplay) : territoryNameToDisplay;
                bombardTitle.Text = Utils.TextUtils.Localize("%BombardmentPreviewWithContextName", damageActionTypeTitle, territoryNameToDisplayStylized);
            }
        }

        private void RefreshAttacker(ref BombardPreviewInfo bombardPreviewInfo)
        {
            // The card choice counts unit GUIDs, while the unit card is fed
            // AttackerInvolvedUnitInfos[0]; the two arrays are expected to describe the same
            // units.
            bool wantedAttackerIsUnit = bombardPreviewInfo.AttackerInvolvedUnitGUIDs.Length == 1;
            this.attackerUnitCard.UITransform.VisibleSelf = wantedAttackerIsUnit;
            this.attackerMilitaryForceCard.UITransform.VisibleSelf = !wantedAttackerIsUnit;

            if (wantedAttackerIsUnit)
            {
                this.attackerUnitCard.Refresh(ref bombardPreviewInfo, ref bombardPreviewInfo.AttackerInvolvedUnitInfos[0]);
                return;
            }

            this.attackerMilitaryForceCard.Refresh(ref bombardPreviewInfo);
        }

        private void RefreshDefender(ref BombardPreviewInfo bombardPreviewInfo)
        {
            this.defenderEntities.Refresh(ref bombardPreviewInfo);
        }

        private void RefreshStrengthGauge(ref BombardPreviewInfo bombardPreviewInfo)
        {
            // Negative strengths are clamped to zero before comparing, so they count as no
            // strength at all.
            FixedPoint attackerCombatStrength = FixedPoint.Max(FixedPoint.Zero, bombardPreviewInfo.AttackerCombatStrength);
            FixedPoint antiAirDefenderCombatStrength = FixedPoint.Max(FixedPoint.Zero, bombardPreviewInfo.AntiAirDefenderCombatStrength);

            // Handling even strengths.
            if (antiAirDefenderCombatStrength > FixedPoint.Zero && FixedPoint.Abs(attackerCombatStrength / antiAirDefenderCombatStrength - FixedPoint.One) < (FixedPoint)0.1f)
                strengthLabel.Text = Utils.TextUtils.Localize("%BattleOutcomeYourSideEven");
            else
                strengthLabel.Text = attackerCombatStrength > antiAirDefenderCombatStrength ? Utils.TextUtils.Localize("%BattleOutcomeYourSideStronger") : Utils.TextUtils.Localize("%BattleOutcomeYourSideWeaker");

            int defenderEmpireIndex = bombardPreviewInfo.DefenderEmpireIndex;
            // Index -1 stands for the neutral side and maps to the last EmpireInfo entry, the same
            // rule the title uses.
            if (defenderEmpireIndex == -1) //gaia
                defenderEmpireIndex = Snapshots.GameSnapshot.PresentationData.EmpireInfo.Length - 1;

            // The gauge is hidden unless both sides have positive strength, so Refresh never gets
            // a zero side.
            bool showStrengthGauge = attackerCombatStrength > FixedPoint.Zero && antiAirDefenderCombatStrength > FixedPoint.Zero;
            this.strengthGauge.UITransform.VisibleSelf = showStrengthGauge;

            if (showStrengthGauge)
            {
                this.strengthGauge.Refresh(bombardPreviewInfo.AttackerEmpireIndex, attackerCombatStrength, defenderEmpireIndex, antiAirDefenderCombatStrength);
                // The gauge's bottom corners are given the blur background's radii so it matches
                // the window's rounded bottom edge.
                this.strengthGauge.RefreshBottomCornerRadius(attackerCombatStrength, antiAirDefenderCombatStrength, this.backgroundBlur.BottomLeftCornerRadius, this.backgroundBlur.BottomRightCornerRadius);
            }
        }

        private void RefreshHeightAndDefenderGhostItems()
        {
            // Only the visible card is measured; the hidden card's height would not reflect the
            // current preview.
            float attackerHeight = 0;
            if (this.attackerUnitCard.UITransform.VisibleSelf)
                attackerHeight = this.attackerUnitCard.GetWantedHeight();
            else
                attackerHeight = this.attackerMilitaryForceCard.GetWantedHeight();

            int ghostItemsCountToRefresh = 0;
            // The defender list turns the bombarding card's height into the shared panel height
            // and reports how many placeholder ghost items it needs to fill the space.
            float correctHeight = this.defenderEntities.GetCorrectHeightFromAttackerHeight(attackerHeight, out ghostItemsCountToRefresh);

            this.defenderEntities.RefreshGhosts(ghostItemsCountToRefresh);

            // Both cards, the defender list and the content root get the same height so the
            // columns line up whichever card is visible.
            this.attackerUnitCard.UITransform.Height = correctHeight;
            this.attackerMilitaryForceCard.UITransform.Height = correctHeight;
            this.defenderEntities.UITransform.Height = correctHeight;
            this.content.Height = correctHeight;
        }
    }

    /// <summary>
    /// Card for a bombarding army or squadron of several units: header in the owner's colour, name,
    /// health preview with expected damage, combat strength and a short per-class unit summary.
    /// </summary>
    public class BombardPreviewScreen_AttackerMilitaryForceCard : UIComponent
    {
        [Header("Header")]
        [SerializeField]
        UIAbstractImage headerBackground;
        [SerializeField]
        BombardPreviewScreen_EntityPortrait militaryForcePortrait;
        [SerializeField]
        UILabel title;

        [Header("Content")]
        [SerializeField]
        BattleScreen_HealthPreview healthPreview;
        [SerializeField]
        MilitarySingleStatItem combatStrength;
        /// <summary>
        /// Caps the per-class summary lines; with 3, a force spread over five classes lists only
        /// the first three non-empty classes met while enumerating the dictionary.
        /// </summary>
        [SerializeField]
        int maxNumberOfUnitClasses = 3;
        [SerializeField]
        UILabel unitClassesLabel;

        /// <summary>
        /// Holds one counter per unit class from the database; keys are added in PostLoad, zeroed
        /// on each refresh and removed in PreUnload.
        /// </summary>
        Dictionary<UnitClass, int> involvedUnitsPerClass = new Dictionary<UnitClass, int>();

        public float GetWantedHeight()
        {
            // The label's bottom anchor is detached and auto height turned on only while reading
            // its text height, then both are restored, so measuring leaves the label's layout
            // settings as they were.
            unitClassesLabel.UITransform.BottomAnchor = unitClassesLabel.UITransform.BottomAnchor.SetAttach(false);
            this.unitClassesLabel.AutoAdjustHeight = true;
            // Result is in the card's coordinates: parent offset plus label offset plus the
            // label's text height with margins.
            float localGhostsPosY = this.unitClassesLabel.UITransform.Parent.Y + unitClassesLabel.UITransform.Y + this.unitClassesLabel.TextHeightWithMargins;
            this.unitClassesLabel.AutoAdjustHeight = false;
            this.unitClassesLabel.UITransform.BottomAnchor = this.unitClassesLabel.UITransform.BottomAnchor.SetAttach(true);
            return localGhostsPosY;
        }

        public void PostLoad()
        {
            // Keys are added with Dictionary.Add, which throws on duplicates; PreUnload clears the
            // dictionary so a later PostLoad can add them again.
            this.InitializeInvolvedUnitsPerClass();
            this.combatStrength.Bind<UIArmySingleStats>(UIMilitarySingleStats.UnitCombatStrength);
        }

        public void PreUnload()
        {
            this.combatStrength.Unbind();
            this.involvedUnitsPerClass.Clear();
        }

        public void Refresh(ref BombardPreviewInfo bombardPreviewInfo)
        {
            // This card is only used for multi-unit previews, so a preview without an army or
            // squadron index is logged and left unrendered.
            if (bombardPreviewInfo.AttackerArmyInfoIndex < 0 && bombardPreviewInfo.AttackerSquadronInfoIndex < 0)
            {
                Diagnostics.LogError($"BombardPreview Request with multiple units has no valid ArmyInfoIndex or SquadronInfoIndex.");
                return;
            }

            // If both indices are set, the army wins and the squadron is ignored.
            if (bombardPreviewInfo.AttackerArmyInfoIndex >= 0)
            {
                ref ArmyInfo armyInfo = ref Snapshots.GameSnapshot.PresentationData.ArmyInfo.Data[bombardPreviewInfo.AttackerArmyInfoIndex];
                // HealthRatio is scaled to 0–100 to compare with damage: a ratio of 0.4 gives 40,
                // so a minimum damage of 40 or more marks the force as dying.
                bool willBeDead = bombardPreviewInfo.AttackerReceivedDamage.MinimumDamage >= (armyInfo.HealthRatio * (FixedPoint)100f);
                this.RefreshArmy(ref armyInfo, ref bombardPreviewInfo.AttackerReceivedDamage, willBeDead);
            }
            else if (bombardPreviewInfo.AttackerSquadronInfoIndex >= 0)
            {
                ref SquadronInfo squadronInfo = ref Snapshots.GameSnapshot.PresentationData.SquadronInfo.Data[bombardPreviewInfo.AttackerSquadronInfoIndex];
                bool willBeDead = bombardPreviewInfo.AttackerReceivedDamage.MinimumDamage >= (squadronInfo.HealthRatio * (FixedPoint)100f);
                this.RefreshSquadron(ref squadronInfo, ref bombardPreviewInfo.AttackerReceivedDamage, willBeDead);
            }

            this.combatStrength.Refresh(bombardPreviewInfo.AttackerCollectionGUID, SimulationEntityGUID.Zero, bombardPreviewInfo.AttackerCombatStrength);
            this.RefreshInvolvedUnits(bombardPreviewInfo.AttackerInvolvedUnitInfos, bombardPreviewInfo.AttackerInvolvedUnitInfosCount);
        }

        /// <summary>
        /// Fills the counter dictionary with a zero for every unit class in the database.
        /// </summary>
        private void InitializeInvolvedUnitsPerClass()
        {
            var unitClasses = Framework.Databases.GetDatabase<UnitClass>().GetValues();
            for (int i = 0, count = unitClasses.Length; i < count; ++i)
            {
                this.involvedUnitsPerClass.Add(unitClasses[i], 0);
            }
        }

        /// <summary>
        /// Counters are zeroed instead of removed, because RefreshInvolvedUnits increments through
        /// the indexer, which needs every key to exist.
        /// </summary>
        private void ClearInvolvedUnitsPerClass()
        {
            var unitClasses = Framework.Databases.GetDatabase<UnitClass>().GetValues();
            for (int i = 0, count = unitClasses.Length; i < count; ++i)
            {
                this.involvedUnitsPerClass[unitClasses[i]] = 0;
            }
        }

        private void RefreshArmy(ref ArmyInfo armyInfo, ref Damage damage, bool willBeDead)
        {
            this.militaryForcePortrait.Bind(ref armyInfo, willBeDead);
            InternalRefresh(armyInfo.EmpireIndex, armyInfo.EntityName.ToString(), (float)armyInfo.HealthRatio, ref damage);
        }

        private void RefreshSquadron(ref SquadronInfo squadronInfo, ref Damage damage, bool willBeDead)
        {
            this.militaryForcePortrait.Bind(ref squadronInfo, willBeDead);
            InternalRefresh(squadronInfo.EmpireIndex, squadronInfo.EntityName.ToString(), (float)squadronInfo.HealthRatio, ref damage);
        }

        private void InternalRefresh(byte empireIndex, string entityName, float healthRatio, ref Damage damage)
        {
            this.headerBackground.Color = Utils.GameUtils.GetEmpireColor(empireIndex, EmpireColor.Secondary);
            this.title.Text = entityName;
            // Health is shown on a fixed 100 scale, the same scale used for the willBeDead test in
            // Refresh.
            this.healthPreview.Refresh(healthRatio, (FixedPoint)100f, ref damage);
        }

        /// <summary>
        /// Only the first 'count' entries of the array are read, so a larger pooled array can be
        /// passed safely past its used length.
        /// </summary>
        private void RefreshInvolvedUnits(UnitInfo[] involvedUnits, int count)
        {
            this.ClearInvolvedUnitsPerClass();

            for (int i = 0; i < count; ++i)
            {
                ref UnitInfo unitInfo = ref involvedUnits[i];
                UnitClass unitClass = Utils.GameUtils.MilitaryForce.GetUnitDefinition(unitInfo.UnitDefinitionName).UnitClass.GetDatatableElement<UnitClass>();
                // Each unit's class must be one of the database classes added at PostLoad, or the
                // indexer throws KeyNotFoundException.
                this.involvedUnitsPerClass[unitClass]++;
            }

            int numberOfLines = 0;
            // The shared StringBuilder is cleared before use so text from other callers does not
            // leak into the label.
            Utils.GameUtils.StringBuilder.Clear();
            foreach (var unitClassNumberPair in this.involvedUnitsPerClass)
            {
                // Classes with no units are skipped and do not use up a line; with counts 3, 0 and
                // 2 and a cap of 3, two lines are written.
                if (unitClassNumberPair.Value <= 0)
                    continue;

                if (numberOfLines >= this.maxNumberOfUnitClasses)
                    break;

                // A class without a UI mapper still gets a line, with empty title and symbol.
                UIMapper unitClassUIMapper = Utils.DataUtils.GetUIMapper(unitClassNumberPair.Key.Name);
                string unitClassTitle = unitClassUIMapper?.Title ?? String.Empty;
                string unitClassSymbol = unitClassUIMapper?.Symbol ?? String.Empty;

                string line = Utils.TextUtils.StartLocalize("%BombardmentPreviewUnitClassFormat")
                    .AddParam(Utils.FormatUtils.FormatAmount(unitClassNumberPair.Value), false)
                    .AddParam($"{unitClassSymbol}", false)
                    .AddParam(unitClassTitle, unitClassNumberPair.Value, false)
                    .Translate();

                Utils.GameUtils.StringBuilder.AppendInNewLine(line);
                ++numberOfLines;
            }

            this.unitClassesLabel.Text = Utils.GameUtils.StringBuilder.ToString();
        }

    }

    /// <summary>
    /// Card for a single bombarding unit: artwork, class icon, veterancy, health preview against
    /// the unit's hitpoints, combat strength and a Dead style tag when the expected damage is
    /// fatal.
    /// </summary>
    public class BombardPreviewScreen_AttackerUnitCard : UIComponent
    {
        [Header("Header")]
        [SerializeField]
        UIAbstractImage headerBackground;
        [SerializeField]
        UIImage classPicto;
        [SerializeField]
        UIImage classPictoShadow;
        [SerializeField]
        UIImage artwork;
        [SerializeField]
        UITransform veterancyGroup;
        /// <summary>
        /// Not serialized; filled from the veterancy group's child images in Load and set to null
        /// in Unload.
        /// </summary>
        [NonSerialized]
        UIImage[] veterancyImages;
        [SerializeField]
        UILabel veterancyLabel;
        [SerializeField]
        UILabel title;

        [Header("Content")]
        [SerializeField]
        BattleScreen_HealthPreview healthPreview;
        [SerializeField]
        MilitarySingleStatItem combatStrength;
        [SerializeField]
        StyleAdditionalTagListeners styleTagsListeners;

        public float GetWantedHeight()
        {
            // Bottom edge of the combat-strength item in card coordinates, used as the card's
            // wanted height.
            return this.combatStrength.UITransform.Parent.Y + this.combatStrength.UITransform.Y + this.combatStrength.UITransform.Height;
        }

        public void PostLoad()
        {
            this.combatStrength.Bind<UIArmySingleStats>(UIMilitarySingleStats.UnitCombatStrength);
        }

        public void PreUnload()
        {
            this.combatStrength.Unbind();
        }

        public void Refresh(ref BombardPreviewInfo bombardPreviewInfo, ref UnitInfo unitInfo)
        {
            this.headerBackground.Color = Utils.GameUtils.GetEmpireColor(unitInfo.EmpireIndex, EmpireColor.Secondary);

            UnitDefinition unitDefinition = Utils.GameUtils.MilitaryForce.GetUnitDefinition(unitInfo.UnitDefinitionName);

            this.RefreshUnit(unitDefinition);
            this.RefreshVeterancy(unitInfo.VeterancyLevel);
            // Unlike the military-force card, health is scaled by the unit's own hitpoints rather
            // than by 100.
            this.healthPreview.Refresh((float)unitInfo.HealthRatio, unitInfo.Hitpoints, ref bombardPreviewInfo.AttackerReceivedDamage);
            this.combatStrength.Refresh(bombardPreviewInfo.AttackerCollectionGUID, SimulationEntityGUID.Zero, bombardPreviewInfo.AttackerCombatStrength);
            this.RefreshStyleTags(ref unitInfo, ref bombardPreviewInfo.AttackerReceivedDamage);
        }

        protected override void Load()
        {
            // The veterancy group is loaded before the base load, and its child images are
            // collected after it, once per load.
            this.veterancyGroup.LoadIfNecessary();
            base.Load();
            this.veterancyImages = this.veterancyGroup.GetComponentsInChildren<UIImage>();
            this.styleTagsListeners.Reload();
        }

        protected override void Unload()
        {
            this.styleTagsListeners.Unload();
            this.veterancyImages = null;
            base.Unload();
        }

        private void RefreshUnit(UnitDefinition unitDefinition)
        {
            UIMapper unitUIMapper = Utils.DataUtils.GetUIMapper(unitDefinition.Name);
            // Artwork is hidden when the mapper has no tooltip image rather than drawing an empty
            // texture.
            this.artwork.Texture = unitUIMapper?.GetImage(DataUtils.ImageSize.Tooltip) ?? UITexture.None;
            this.artwork.enabled = this.artwork.TextureRef.IsDefined;
            this.title.Text = unitUIMapper?.Title ?? Utils.TextUtils.ErrorText(unitDefinition.Name.ToString());

            // A class without a small icon falls back to a plain white texture for both the icon
            // and its shadow.
            UITexture classTexture = Utils.DataUtils.GetUIMapper(unitDefinition.UnitClass.ElementName)?.GetImage(DataUtils.ImageSize.Small) ?? UITexture.White;
            this.classPicto.Texture = classTexture;
            this.classPictoShadow.Texture = classTexture;
        }

        private void RefreshVeterancy(int veterancyLevel)
        {
            // A null image array counts as zero images.
            int veterancyImageCount = this.veterancyImages?.Length ?? 0;
            // Pips are used only when there are at least as many images as levels; with 3 images,
            // level 2 lights the first two, while level 5 switches to the label "x5".
            bool showImagesVeterancy = veterancyImageCount >= veterancyLevel;
            if (showImagesVeterancy)
            {
                for (int i = 0; i < veterancyImageCount; ++i)
                {
                    ref UIStyleController styleController = ref this.veterancyImages[i].StyleController;

                    // The tag accumulator is shared, so it is cleared for each image; images at or
                    // past the level get an empty tag set, which turns off a previously active
                    // pip.
                    Utils.DataUtils.AdditionalTagAcc.Clear();
                    if (i < veterancyLevel)
                        Utils.DataUtils.AdditionalTagAcc.Add(StyleAdditionalTagsIdentifiers.Active);
                    styleController.SetAdditionalTags(ref Utils.DataUtils.AdditionalTagAcc);
                }
            }
            else
            {
                this.veterancyLabel.Text = "x" + veterancyLevel.ToString();
            }

            // Exactly one of the pip group and the text label is visible at a time.
            this.veterancyGroup.UITransform.VisibleSelf = showImagesVeterancy;
            this.veterancyLabel.UITransform.VisibleSelf = !showImagesVeterancy;

        }

        private void RefreshStyleTags(ref UnitInfo unitInfo, ref Damage damage)
        {
            // Tags are cleared first so a Dead tag from a previous unit does not stay on the card.
            this.styleTagsListeners.ClearTags();
            // Here the test uses absolute hitpoints: 30 hitpoints against a minimum damage of 30
            // marks the unit as dead.
            if (unitInfo.Hitpoints <= damage.MinimumDamage)
                this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Dead);
            this.styleTagsListeners.ApplyTags();
        }

    }
}
