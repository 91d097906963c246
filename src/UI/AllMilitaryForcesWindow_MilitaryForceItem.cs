/*
 * Shows one army or squadron as a list row: a header with name, state, stats, unit count and
 * health gauge, plus an expandable grid of unit items. Bind copies the entity's snapshot record
 * into Cache, wires the stat items and tooltips, then runs Refresh, sizes the expand animation and
 * opens the grid instantly. Refresh looks the record up again by index, updates Cache, rebuilds
 * the unit grid and sets the state text. Unit items come from a pool that PostLoad sets up and
 * PreUnload empties, so PostLoad must run before any Bind. The row's own height follows the grid's
 * size through a size-change handler.
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Windows;
using UnityEngine;
using GameUtils = Cyrotor.Mercury.UI.Helpers.GameUtils;
using TextUtils = Cyrotor.Mercury.UI.Helpers.TextUtils;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class AllMilitaryForcesWindow_MilitaryForceItem : UIComponent
	{
		/// <summary>
		/// Holds the values the header shows, copied from either an ArmyInfo or a SquadronInfo, so
		/// the header can be drawn the same way for both kinds of force. Only the constructors set
		/// Upkeep and SimulationEntityGUID; Refresh keeps both as they are.
		/// </summary>
		public struct MilitaryForceCache
		{
			/// <summary>
			/// Readonly, so only a new struct changes it; Unbind resets it to its default value.
			/// </summary>
			public readonly SimulationEntityGUID SimulationEntityGUID;

			/// <summary>
			/// Read by the centre-camera button, which ignores values of zero or less.
			/// </summary>
			public int TileIndex;

			public EntityNameInfo EntityName;

			public int NumberOfUnits;

			public FixedPoint CombatStrength;

			public FixedPoint CurrentMovementSpeed;

			public FixedPoint MaxMovementSpeed;

			public FixedPoint HealthRatio;

			public FixedPoint HealthRegen;

			public FixedPoint Upkeep;

			/// <summary>
			/// Movement speeds start at zero because army speeds come from land or naval speed in
			/// Refresh. Bind always calls Refresh right after this constructor.
			/// </summary>
			public MilitaryForceCache(ref ArmyInfo armyInfo)
			{
				SimulationEntityGUID = armyInfo.SimulationEntityGUID;
				TileIndex = armyInfo.TileIndex;
				EntityName = armyInfo.EntityName;
				NumberOfUnits = armyInfo.NumberOfUnits;
				CombatStrength = armyInfo.CombatStrength;
				CurrentMovementSpeed = FixedPoint.Zero;
				MaxMovementSpeed = FixedPoint.Zero;
				HealthRatio = armyInfo.HealthRatio;
				HealthRegen = armyInfo.HealthRegen;
				Upkeep = armyInfo.Upkeep;
			}

			/// <summary>
			/// Both speeds start as the movement ratio; Refresh then keeps the ratio as current and
			/// sets the maximum to One.
			/// </summary>
			public MilitaryForceCache(ref SquadronInfo squadronInfo)
			{
				SimulationEntityGUID = squadronInfo.SimulationEntityGUID;
				TileIndex = squadronInfo.TileIndex;
				EntityName = squadronInfo.EntityName;
				NumberOfUnits = squadronInfo.NumberOfUnits;
				CombatStrength = squadronInfo.CombatStrength;
				CurrentMovementSpeed = squadronInfo.MovementRatio;
				MaxMovementSpeed = squadronInfo.MovementRatio;
				HealthRatio = squadronInfo.HealthRatio;
				HealthRegen = squadronInfo.HealthRegen;
				Upkeep = squadronInfo.Upkeep;
			}

			/// <summary>
			/// The maximum is LandSpeed, or NavalSpeed when the IsOnBoard flag is set. The current
			/// value is the ratio times the maximum, rounded up. For example, ratio 0.5 and speed 5
			/// give a ceiling of 2.5, which is 3.
			/// </summary>
			public void Refresh(ref ArmyInfo armyInfo)
			{
				FixedPoint maxMovementSpeed = armyInfo.LandSpeed;
				if ((armyInfo.ArmyFlags & ArmyInfo.Flags.IsOnBoard) == ArmyInfo.Flags.IsOnBoard)
				{
					maxMovementSpeed = armyInfo.NavalSpeed;
				}
				FixedPoint currentMovementSpeed = FixedPoint.Ceiling(armyInfo.MovementRatio * maxMovementSpeed);
				InternalRefresh(armyInfo.TileIndex, ref armyInfo.EntityName, armyInfo.NumberOfUnits, armyInfo.CombatStrength, currentMovementSpeed, maxMovementSpeed, armyInfo.HealthRatio, armyInfo.HealthRegen);
			}

			/// <summary>
			/// Squadron movement is shown as a ratio out of One, not as an absolute speed.
			/// </summary>
			public void Refresh(ref SquadronInfo squadronInfo)
			{
				InternalRefresh(squadronInfo.TileIndex, ref squadronInfo.EntityName, squadronInfo.NumberOfUnits, squadronInfo.CombatStrength, squadronInfo.MovementRatio, FixedPoint.One, squadronInfo.HealthRatio, squadronInfo.HealthRegen);
			}

			/// <summary>
			/// Copies everything except Upkeep and the GUID, so those two keep the values they had
			/// at construction.
			/// </summary>
			private void InternalRefresh(int tileIndex, ref EntityNameInfo entityName, int numberOfUnits, FixedPoint combatStrength, FixedPoint currentMovementSpeed, FixedPoint maxMovementSpeed, FixedPoint healthRatio, FixedPoint healthRegen)
			{
				TileIndex = tileIndex;
				EntityName = entityName;
				NumberOfUnits = numberOfUnits;
				CombatStrength = combatStrength;
				CurrentMovementSpeed = currentMovementSpeed;
				MaxMovementSpeed = maxMovementSpeed;
				HealthRatio = healthRatio;
				HealthRegen = healthRegen;
			}
		}

		/// <summary>
		/// Public so owners can read the entity's tile and GUID. Not serialized, and reset to
		/// default by Unbind.
		/// </summary>
		[NonSerialized]
		public MilitaryForceCache Cache;

		[Header("Header First Line")]
		[SerializeField]
		private UITable1D firstLineLayout;

		[SerializeField]
		private UILabel externalSupportTitleLabel;

		[SerializeField]
		private UIButton centerCameraToButton;

		[SerializeField]
		private UITooltip centerCameraToButtonTooltip;

		[SerializeField]
		private UILabel militaryForceStateLabel;

		[SerializeField]
		private UITooltip militaryForceStateTooltip;

		[Header("Header Second Line")]
		[SerializeField]
		private MilitarySingleStatItem combatStrengthSingleStatItem;

		[SerializeField]
		private MilitarySingleStatItem movementRatioSingleStatItem;

		[SerializeField]
		private MilitarySingleStatItem armyUpkeepSingleStatItem;

		[SerializeField]
		private UIAbstractImage numberOfUnitsIcon;

		[SerializeField]
		private UILabel numberOfUnitsLabel;

		[SerializeField]
		private UITooltip numberOfUnitsTooltip;

		[SerializeField]
		private LinearGauge healthGauge;

		[SerializeField]
		private UITooltip healthGaugeTooltip;

		[SerializeField]
		private UIToggle expandToggle;

		[SerializeField]
		private UITooltip expandToggleTooltip;

		[Header("UnitsScrollView")]
		[SerializeField]
		private UIShowable unitsScrollviewShowable;

		[SerializeField]
		private PrefabReference unitItemPrefab;

		[SerializeField]
		private UITable2D unitItemsTable;

		[Header("Others")]
		[SerializeField]
		private StyleAdditionalTagListeners styleAdditionalTagListeners;

		private Pool<UnitItem2> unitItemsPool;

		/// <summary>
		/// Reads the scroll view's shown state, not the toggle's state. The toggle is synced to
		/// this value in RefreshExpandToggle.
		/// </summary>
		public bool IsExpanded => unitsScrollviewShowable.Shown;

		/// <summary>
		/// These tooltip targets are reused for every binding. InternalBind and RefreshState fill
		/// them, and Unbind clears them.
		/// </summary>
		[NonSerialized]
		private global::Cyrotor.Mercury.UI.Tooltips.TitleAndDescription numberOfUnitsTooltipTarget = new global::Cyrotor.Mercury.UI.Tooltips.TitleAndDescription();

		[NonSerialized]
		private global::Cyrotor.Mercury.UI.Tooltips.TitleAndDescription militaryForceTooltipTarget = new global::Cyrotor.Mercury.UI.Tooltips.TitleAndDescription();

		/// <summary>
		/// Unit items in display order. A slot holds null only briefly inside RefreshUnitItems,
		/// after its item has been taken for reuse.
		/// </summary>
		private List<UnitItem2> currentUnitItems = new List<UnitItem2>();

		private Helpers.GameUtils.ComparersUtils.BattleReportUnitInfoComparer battleReportUnitInfoComparer = new Helpers.GameUtils.ComparersUtils.BattleReportUnitInfoComparer();

		/// <summary>
		/// Changes visibility first so that RefreshExpandToggle reads the new IsExpanded value.
		/// </summary>
		public void ExpandUnitsScrollview(bool expand, bool instant = false)
		{
			unitsScrollviewShowable.UpdateVisibility(expand, instant);
			RefreshExpandToggle();
		}

		/// <summary>
		/// Loads the table and scroll view before the pool, which places its items in the table.
		/// Ten items are reserved ahead of need.
		/// </summary>
		public void PostLoad()
		{
			unitItemsTable.LoadIfNecessary();
			unitsScrollviewShowable.LoadIfNecessary();
			unitItemsPool.Load(unitItemsTable, unitItemPrefab, LoadUnitItem, UnloadUnitItem);
			unitItemsPool.ReserveItems(10);
			unitsScrollviewShowable.UITransform.PositionOrSizeChange += UnitsScrollviewShowable_PositionOrSizeChange;
		}

		/// <summary>
		/// Releases the current items back to the pool before the pool is unloaded.
		/// </summary>
		public void PreUnload()
		{
			ReleaseUnitItems();
			unitsScrollviewShowable.UITransform.PositionOrSizeChange -= UnitsScrollviewShowable_PositionOrSizeChange;
			unitItemsPool.Unload();
		}

		/// <summary>
		/// Order matters. Refresh needs the cache and the bindings, and fills the movement speeds
		/// and unit items. The animation height needs the final item count, and expansion needs
		/// that height.
		/// </summary>
		public void Bind(ref ArmyInfoWithUnits armyInfoWithUnits)
		{
			ref ArmyInfo armyInfo = ref Snapshots.GameSnapshot.PresentationData.ArmyInfo.Data[armyInfoWithUnits.ArmyInfoIndex];
			Cache = new MilitaryForceCache(ref armyInfo);
			InternalBind();
			Refresh(ref armyInfoWithUnits);
			SetAnimationHeight(GetScrollviewPreferredHeight());
			ExpandUnitsScrollview(expand: true, instant: true);
			UITransform.VisibleSelf = true;
		}

		/// <summary>
		/// Follows the same order as the army Bind, but reads a SquadronInfo record.
		/// </summary>
		public void Bind(ref SquadronInfoWithUnits squadronInfoWithUnits)
		{
			ref SquadronInfo squadronInfo = ref Snapshots.GameSnapshot.PresentationData.SquadronInfo.Data[squadronInfoWithUnits.SquadronInfoIndex];
			Cache = new MilitaryForceCache(ref squadronInfo);
			InternalBind();
			Refresh(ref squadronInfoWithUnits);
			SetAnimationHeight(GetScrollviewPreferredHeight());
			ExpandUnitsScrollview(expand: true, instant: true);
			UITransform.VisibleSelf = true;
		}

		/// <summary>
		/// Unit items are not released here. They stay in currentUnitItems and are matched or
		/// released by the next Refresh, or released in PreUnload.
		/// </summary>
		public void Unbind()
		{
			UITransform.VisibleSelf = false;
			combatStrengthSingleStatItem.Unbind();
			movementRatioSingleStatItem.Unbind();
			armyUpkeepSingleStatItem.Unbind();
			numberOfUnitsTooltip.Unbind(conditionally: true);
			numberOfUnitsTooltipTarget.Clear();
			militaryForceStateTooltip.Unbind(conditionally: true);
			militaryForceTooltipTarget.Clear();
			Cache = default(MilitaryForceCache);
		}

		/// <summary>
		/// The ArmyInfo is taken by ref from the current snapshot each time, so it reflects the
		/// latest data. Cache is updated first because InternalRefresh reads it.
		/// </summary>
		public void Refresh(ref ArmyInfoWithUnits armyInfoWithUnits)
		{
			ref ArmyInfo armyInfo = ref Snapshots.GameSnapshot.PresentationData.ArmyInfo.Data[armyInfoWithUnits.ArmyInfoIndex];
			Cache.Refresh(ref armyInfo);
			InternalRefresh(armyInfoWithUnits.UnitInfo);
			UIArmyStates state = GameUtils.MilitaryForce.GetUIArmyState(ref armyInfo);
			this.RefreshState(state);
		}

		/// <summary>
		/// Does the same as the army Refresh, but the state comes from the squadron state enum.
		/// </summary>
		public void Refresh(ref SquadronInfoWithUnits squadronInfoWithUnits)
		{
			ref SquadronInfo squadronInfo = ref Snapshots.GameSnapshot.PresentationData.SquadronInfo.Data[squadronInfoWithUnits.SquadronInfoIndex];
			Cache.Refresh(ref squadronInfo);
			InternalRefresh(squadronInfoWithUnits.UnitInfo);
			UISquadronStates state = GameUtils.MilitaryForce.GetUISquadronState(ref squadronInfo);
			this.RefreshState(state);
		}

		/// <summary>
		/// Forwards one anchor to every header tooltip. Unit items are anchored to this row in
		/// LoadUnitItem instead.
		/// </summary>
		public void SetTooltipAnchor(UITransform anchor, UITooltipAnchorMode anchorMode)
		{
			combatStrengthSingleStatItem.SetTooltipAnchor(anchor, anchorMode);
			movementRatioSingleStatItem.SetTooltipAnchor(anchor, anchorMode);
			armyUpkeepSingleStatItem.SetTooltipAnchor(anchor, anchorMode);
			militaryForceStateTooltip.Anchor = anchor;
			militaryForceStateTooltip.AnchorMode = anchorMode;
			healthGaugeTooltip.Anchor = anchor;
			healthGaugeTooltip.AnchorMode = anchorMode;
			numberOfUnitsTooltip.Anchor = anchor;
			numberOfUnitsTooltip.AnchorMode = anchorMode;
			centerCameraToButtonTooltip.Anchor = anchor;
			centerCameraToButtonTooltip.AnchorMode = anchorMode;
			expandToggleTooltip.Anchor = anchor;
			expandToggleTooltip.AnchorMode = anchorMode;
		}

		/// <summary>
		/// The button and toggle are loaded before base.Load and before their events are
		/// subscribed.
		/// </summary>
		protected override void Load()
		{
			centerCameraToButton.LoadIfNecessary();
			expandToggle.LoadIfNecessary();
			base.Load();
			centerCameraToButton.LeftClick += CenterCameraToButton_LeftClick;
			expandToggle.Switch += ExpandToggle_Switch;
			styleAdditionalTagListeners.Reload();
			unitsScrollviewShowable.VisibilityChange += UnitsScrollviewShowable_VisibilityChange;
		}

		/// <summary>
		/// Removes the same handlers that Load added, before base.Unload runs.
		/// </summary>
		protected override void Unload()
		{
			centerCameraToButton.LeftClick -= CenterCameraToButton_LeftClick;
			expandToggle.Switch -= ExpandToggle_Switch;
			styleAdditionalTagListeners.Unload();
			unitsScrollviewShowable.VisibilityChange -= UnitsScrollviewShowable_VisibilityChange;
			base.Unload();
		}

		/// <summary>
		/// Each stat item gets a pair of enum values. If the unit-count mapper is missing, the icon
		/// becomes UITexture.None and the tooltip shows error text. The state tooltip is bound to a
		/// target that RefreshState fills later.
		/// </summary>
		private void InternalBind()
		{
			combatStrengthSingleStatItem.Bind(UIMilitarySingleStats.NumberOfUnits, UIArmySingleStats.CombatStrength);
			movementRatioSingleStatItem.Bind(UIMilitarySingleStats.CurrentNumberOfUnits, UIArmySingleStats.MovementRatio);
			armyUpkeepSingleStatItem.Bind(UIMilitarySingleStats.IncomeUpkeep, UIArmySingleStats.Upkeep);
			UIMapper numberOfUnitsMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(UIArmySingleStats.NumberOfUnits);
			numberOfUnitsIcon.Texture = numberOfUnitsMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
			numberOfUnitsTooltipTarget.Title = numberOfUnitsMapper?.Title ?? TextUtils.ErrorText("Missing UIMapper");
			numberOfUnitsTooltipTarget.Description = numberOfUnitsMapper?.Description ?? TextUtils.ErrorText("Missing UIMapper relating to UIArmySingleStats Value: '" + UIArmySingleStats.NumberOfUnits.ToString() + "' of Type: 'SingleStatsArmy'");
			numberOfUnitsTooltipTarget.DebugInfo = "Enum Value: '" + UIArmySingleStats.NumberOfUnits.ToString() + "' of Type: 'UIArmySingleStats'";
			numberOfUnitsTooltip.Bind(TooltipUtils.TitleAndDescription, numberOfUnitsTooltipTarget, numberOfUnitsTooltipTarget);
			militaryForceStateTooltip.Bind(TooltipUtils.TitleAndDescription, militaryForceTooltipTarget, null);
		}

		/// <summary>
		/// Unit items are rebuilt before the stats, and the first line is arranged last so it lays
		/// out the new label texts.
		/// </summary>
		private void InternalRefresh(UnitInfo[] unitInfos)
		{
			RefreshUnitItems(unitInfos);
			RefreshTitleAndStats();
			RefreshHealthGauge();
			RefreshExpandToggle();
			RefreshAdditionalTags();
			firstLineLayout.ArrangeChildren();
		}

		/// <summary>
		/// Upkeep is shown only when ShouldShowMoneyUpkeep allows it for the current empire. A full
		/// force shows a plain count: 6 of 6 gives "6", while 4 of 6 goes through FormatRatio(4,
		/// 6).
		/// </summary>
		private void RefreshTitleAndStats()
		{
			externalSupportTitleLabel.Text = Cache.EntityName.ToString();
			combatStrengthSingleStatItem.Refresh(Cache.SimulationEntityGUID, SimulationEntityGUID.Zero, Cache.CombatStrength);
			movementRatioSingleStatItem.Refresh(Cache.SimulationEntityGUID, SimulationEntityGUID.Zero, Cache.CurrentMovementSpeed, Cache.MaxMovementSpeed);
			ref EmpireInfo currentEmpireInfo = ref GameUtils.GetCurrentEmpireInfo();
			armyUpkeepSingleStatItem.UITransform.VisibleSelf = GameUtils.MilitaryForce.ShouldShowMoneyUpkeep((int)currentEmpireInfo.EmpireIndex);
			if (armyUpkeepSingleStatItem.UITransform.VisibleSelf)
			{
				armyUpkeepSingleStatItem.Refresh(Cache.SimulationEntityGUID, SimulationEntityGUID.Zero, Cache.Upkeep);
			}
			if (Cache.NumberOfUnits == currentEmpireInfo.ArmyMaximumSize)
			{
				numberOfUnitsLabel.Text = Cache.NumberOfUnits.ToString();
			}
			else
			{
				numberOfUnitsLabel.Text = Utils.FormatUtils.FormatRatio(Cache.NumberOfUnits, currentEmpireInfo.ArmyMaximumSize);
			}
		}

		/// <summary>
		/// Generic over the enum so army and squadron states share one path. With no mapper, the
		/// label and tooltip get error text that names the enum type and value.
		/// </summary>
		private void RefreshState<T>(T state) where T : Enum
		{
			UIMapper stateMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(state);
			if ((UnityEngine.Object)stateMapper != (UnityEngine.Object)null)
			{
				militaryForceStateLabel.Text = stateMapper.Title;
				militaryForceTooltipTarget.Title = stateMapper.Title;
				militaryForceTooltipTarget.Description = stateMapper.Description;
				return;
			}
			militaryForceStateLabel.Text = TextUtils.ErrorText("Missing UIMapper");
			militaryForceTooltipTarget.Title = "Missing UIMapper";
			militaryForceTooltipTarget.Description = "Missing UIMapper for " + state.GetType().Name + ": '" + state.ToString() + "'";
		}

		/// <summary>
		/// The next value previews one step of regeneration: ratio 0.6 and regen 0.1 give 0.7. The
		/// lock shows when health is below full and regen is not positive. The bar colour is looked
		/// up from the ratio.
		/// </summary>
		private void RefreshHealthGauge()
		{
			FixedPoint healthRatio = Cache.HealthRatio;
			FixedPoint healthRegen = Cache.HealthRegen;
			healthGauge.MainValue = (float)healthRatio;
			healthGauge.NextValue = (float)(healthRatio + healthRegen);
			healthGauge.ShowLock = (healthRatio < FixedPoint.One && healthRegen <= FixedPoint.Zero);
			healthGauge.MainBarColor = Utils.DataUtils.UIMappers.Health.FindColor((float)healthRatio);
		}

		/// <summary>
		/// Clears the tags before applying them, so tags from an earlier binding do not stay.
		/// </summary>
		private void RefreshAdditionalTags()
		{
			styleAdditionalTagListeners.ClearTags();
			styleAdditionalTagListeners.ApplyTags();
		}

		private void RefreshExpandToggle()
		{
			// Picks a localization key by state: reduce when open, expand when closed.
			expandToggleTooltip.Message = (IsExpanded ? "%ParticipantItemReduceTitle" : "%ParticipantItemExpandTitle");
			expandToggle.State = IsExpanded;
		}

		/// <summary>
		/// Reconciles the shown items with unitInfos while keeping items whose unit is still
		/// present. Entries with an invalid GUID are skipped. For example, old [A,B,C] and new
		/// [B,D]. B is found at 1 and nulled, then inserted at 0, giving [B,A,null,C]. D is not
		/// found, so a new item is inserted at 1, giving [B,D,A,null,C]. The release from 2 frees A
		/// and C and trims the list to [B,D].
		/// </summary>
		private void RefreshUnitItems(UnitInfo[] unitInfos)
		{
			int count = currentUnitItems.Count;
			int unitCount = unitInfos?.Length ?? 0;
			int placedCount = 0;
			for (int i = 0; i < unitCount; i++)
			{
				ref UnitInfo unitInfo = ref unitInfos[i];
				if (unitInfo.SimulationEntityGUID.IsValid)
				{
					UnitItem2 unitItem = null;
					// The search starts at placedCount because slots before it already hold items placed
					// in this pass. A match is nulled in its old slot so a later search can't pick
					// it again and so ReleaseUnitItems doesn't release it.
					int existingIndex = IndexOfUnitItem(unitInfo.SimulationEntityGUID, placedCount);
					if (existingIndex >= 0)
					{
						unitItem = currentUnitItems[existingIndex];
						currentUnitItems[existingIndex] = null;
						RefreshUnitItem(unitItem, ref unitInfo);
					}
					else
					{
						unitItem = unitItemsPool.GetOrCreateItem();
						unitItem.Bind(unitInfo.EmpireIndex, unitInfo.SimulationEntityGUID, unitInfo.UnitDefinitionName);
						RefreshUnitItem(unitItem, ref unitInfo);
					}
					// Inserting at placedCount shifts the remaining old items, including the nulled slot,
					// one place right. That is why the search and the release both begin at placedCount
					// and skip null entries.
					currentUnitItems.Insert(placedCount++, unitItem);
				}
			}
			// Everything from placedCount on is either a nulled slot that has been reused or an item
			// whose unit is gone.
			ReleaseUnitItems(placedCount);
			// Orders the transforms to match the list, so the table shows units in the order of
			// unitInfos.
			for (int j = 0; j < placedCount; j++)
			{
				currentUnitItems[j].transform.SetSiblingIndex(j);
			}
			// count is the old item count. The height only changes when the count changes. An open
			// grid is collapsed instantly, then animated open to the new height.
			if (count != placedCount)
			{
				SetAnimationHeight(GetScrollviewPreferredHeight());
				if (IsExpanded)
				{
					ExpandUnitsScrollview(expand: false, instant: true);
					ExpandUnitsScrollview(expand: true);
				}
			}
		}

		/// <summary>
		/// Every appendix is optional, and each one is refreshed only if the item has it. The
		/// health appendix gets zero regen.
		/// </summary>
		private void RefreshUnitItem(UnitItem2 sourceUnitItem, ref UnitInfo unitInfo)
		{
			sourceUnitItem.Refresh(unitInfo.EmpireIndex, unitInfo.SimulationEntityGUID, unitInfo.UnitDefinitionName, unitInfo.VeterancyLevel);
			(sourceUnitItem.Appendix<UnitItemAppendix_HealthGauge>() as UnitItemAppendix_HealthGauge)?.Refresh(unitInfo.HealthRatio, FixedPoint.Zero);
			(sourceUnitItem.Appendix<UnitItemAppendix_Veterancy>() as UnitItemAppendix_Veterancy)?.Refresh(unitInfo.SimulationEntityGUID, (int)unitInfo.VeterancyLevel);
			(sourceUnitItem.Appendix<UnitItemAppendix_Upgrade>() as UnitItemAppendix_Upgrade)?.Refresh(unitInfo.EmpireIndex, unitInfo.MercenaryIndex, unitInfo.UpgradeDefinition, unitInfo.UpgradeCost, unitInfo.UpgradeResourceAccessInfo);
			(sourceUnitItem.Appendix<UnitItemAppendix_NavalTransport>() as UnitItemAppendix_NavalTransport)?.Refresh(ref unitInfo);
			sourceUnitItem.UnitItemTooltipTarget.Refresh(ref unitInfo);
		}

		/// <summary>
		/// Null slots are skipped. Each remaining item is returned to the pool, then unbound. All
		/// entries from startIndex on are removed, so the default of 0 empties the list.
		/// </summary>
		private void ReleaseUnitItems(int startIndex = 0)
		{
			int count = currentUnitItems.Count;
			for (int i = startIndex; i < count; i++)
			{
				if ((UnityEngine.Object)currentUnitItems[i] != (UnityEngine.Object)null)
				{
					unitItemsPool.ReleaseItem(currentUnitItems[i]);
					currentUnitItems[i].Unbind();
				}
			}
			currentUnitItems.RemoveRange(startIndex, count - startIndex);
		}

		/// <summary>
		/// Linear search that skips null slots. It returns -1 when no item from startIndex on is
		/// bound to the GUID.
		/// </summary>
		private int IndexOfUnitItem(SimulationEntityGUID entityGUID, int startIndex = 0)
		{
			int count = currentUnitItems.Count;
			for (int i = startIndex; i < count; i++)
			{
				UnitItem2 unitItem = currentUnitItems[i];
				if ((UnityEngine.Object)unitItem != (UnityEngine.Object)null && unitItem.IsBoundToUnitGUID(entityGUID))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Pool callback that anchors a new item's tooltips to this row. UnloadUnitItem clears that
		/// anchor.
		/// </summary>
		private void LoadUnitItem(UnitItem2 item)
		{
			item.SetTooltipAnchor(UITransform);
		}

		private void UnloadUnitItem(UnitItem2 item)
		{
			item.SetTooltipAnchor(null);
		}

		/// <summary>
		/// Lines are the item count divided by FixedLinesCount, rounded up. Every line is assumed
		/// to be as tall as the first item. For example, 7 items with FixedLinesCount 3 give 3
		/// lines, so the height is 3 × height + 2 × spacing + 2 × margin. An empty list gives 0.
		/// </summary>
		private float GetScrollviewPreferredHeight()
		{
			int count = currentUnitItems.Count;
			if (count <= 0)
			{
				return 0f;
			}
			int lineCount = count / unitItemsTable.FixedLinesCount;
			if (count % unitItemsTable.FixedLinesCount > 0)
			{
				lineCount++;
			}
			return (float)lineCount * currentUnitItems[0].UITransform.Height + (float)(lineCount - 1) * unitItemsTable.VerticalSpacing + 2f * unitItemsTable.VerticalMargin;
		}

		/// <summary>
		/// Writes the height into both the show and the hide animator, so expanding and collapsing
		/// use the size of the current item count.
		/// </summary>
		private void SetAnimationHeight(float newHeight)
		{
			unitsScrollviewShowable.ShowAnimator.FindItem<float>(ItemIdentifiers.Height, unitsScrollviewShowable.UITransform).Max = newHeight;
			unitsScrollviewShowable.HideAnimator.FindItem<float>(ItemIdentifiers.Height, unitsScrollviewShowable.UITransform).Min = newHeight;
		}

		private void ExpandToggle_Switch(IUIToggle toggle, bool state)
		{
			ExpandUnitsScrollview(state);
		}

		/// <summary>
		/// Does nothing for tile indices of zero or less, or for an invalid world position.
		/// Otherwise it centres the camera on the tile at the current zoom ratio.
		/// </summary>
		private void CenterCameraToButton_LeftClick(IUIButton button)
		{
			if (Cache.TileIndex <= 0)
			{
				return;
			}
			Vector2 zoomCenterRatio = new Vector2(0.5f, 0.5f);
			WorldPosition worldPosition = new WorldPosition(Cache.TileIndex);
			if (worldPosition.IsWorldPositionValid())
			{
				Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(worldPosition, zoomCenterRatio, Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.ZoomRatio, 1f);
			}
		}

		/// <summary>
		/// The row ends where the scroll view ends, so the row grows and shrinks with the expand
		/// animation.
		/// </summary>
		private void UnitsScrollviewShowable_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
		{
			if (sizeChanged)
			{
				UITransform.Height = unitsScrollviewShowable.UITransform.Y + unitsScrollviewShowable.UITransform.Height;
			}
		}

		/// <summary>
		/// The table resizes itself only while the grid is fully shown. It stays off while hidden
		/// or animating, so the animated height controls the size.
		/// </summary>
		private void UnitsScrollviewShowable_VisibilityChange(UIAbstractShowable showable, UIAbstractShowable.VisibilityState oldState, UIAbstractShowable.VisibilityState newState)
		{
			if (newState == UIAbstractShowable.VisibilityState.Shown)
			{
				unitItemsTable.AutoResize = true;
			}
			else
			{
				unitItemsTable.AutoResize = false;
			}
		}
	}
}
