/*
 * Builds the expanded detail panel of a city pin. It holds a title, an affinity-coloured
 * background, the current construction, detail capsules, an attach-territory mode toggle and an
 * absorb-city button with its cost. User actions go only through the IClient passed to Bind, which
 * CityPin implements. Refresh reads the settlement data passed in and the settlement cursor
 * snapshot each time, and child sections refresh only when the flags show them. Load and Unload
 * attach and detach control events, while Bind and Unbind handle data.
 */
using System;
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;
using Cyrotor.UI.Windows;
namespace Cyrotor.Mercury.UI
{
	public class CityPin_Docket : UIShowable
	{
		/// <summary>
		/// Supplies the settlement data by reference and carries out the actions the docket's
		/// controls request.
		/// </summary>
		public interface IClient
		{
			ref SettlementInfo SettlementInfo { get; }

			void SwitchAttachTerritoryMode(bool enable);

			void StartPreviewAttachTerritory();

			void StopPreviewAttachTerritory();

			void RequestAbsorbCity();
		}

		/// <summary>
		/// Any of these failure bits hides the absorb button entirely instead of merely disabling
		/// it.
		/// </summary>
		public static readonly FailureFlags AbsorbCityHidingFailureFlags = (FailureFlags)2617L;

		[SerializeField]
		private UIMaterialModifier affinityBackgroundMaterialModifier;

		[SerializeField]
		private UILabel title;

		[SerializeField]
		private CityPin_CurrentConstruction currentConstruction;

		[SerializeField]
		private SettlementPin_DetailCapsules detailCapsules;

		[Header("Attach Territory Mode")]
		[SerializeField]
		private UIToggle attachTerritoryModeToggle;

		[SerializeField]
		private UIImage attachTerritoryModePicto;

		[SerializeField]
		private UITooltip attachTerritoryModeTooltip;

		[Header("Absorb City")]
		[SerializeField]
		private UIButton absorbCityButton;

		[SerializeField]
		private UILabel absorbCityCostLabel;

		[SerializeField]
		private UITooltip absorbCityTooltip;

		/// <summary>
		/// Set while a hover preview runs, so that mouse leave or Unbind stops it exactly once.
		/// </summary>
		private bool hasAttachTerritoryPreview;

		private IClient client;

		private SettlementActionTooltipTarget absorbCityTooltipTarget = new SettlementActionTooltipTarget();

		public void Bind(ref SettlementInfo settlementInfo, IClient client)
		{
			// Tooltip title and description come from the AbsorbCity mapper. When the mapper is
			// missing, error texts naming the value are used.
			UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(SettlementActionType.AbsorbCity);
			if (enumUIMapper != null)
			{
				absorbCityTooltipTarget.Title = enumUIMapper.Title;
				absorbCityTooltipTarget.Description = enumUIMapper.Description;
			}
			else
			{
				absorbCityTooltipTarget.Title = Utils.TextUtils.ErrorText(SettlementActionType.AbsorbCity.ToString());
				absorbCityTooltipTarget.Description = Utils.TextUtils.ErrorText("Missing UIMapper '" + SettlementActionType.AbsorbCity.ToString() + "'");
			}
			currentConstruction.Bind(ref settlementInfo);
			detailCapsules.Bind(ref settlementInfo);
			this.client = client;
		}

		public void Unbind()
		{
			// The preview is stopped through the client before the reference is cleared, since
			// afterwards no client is left to stop it.
			if (hasAttachTerritoryPreview)
			{
				client.StopPreviewAttachTerritory();
				hasAttachTerritoryPreview = false;
			}
			client = null;
			detailCapsules.Unbind();
			currentConstruction.Unbind();
			absorbCityTooltipTarget.Clear();
		}

		public bool RefreshVisibility(CityPinsConfig.Flags flags)
		{
			// Shown only when DetailVisible is set. CityPin refreshes the docket only when this
			// returns true.
			bool visible = (flags & CityPinsConfig.Flags.DetailVisible) != 0;
			UpdateVisibility(visible);
			return visible;
		}

		public void Refresh(ref SettlementInfo settlementInfo, CityPinsConfig.Flags flags)
		{
			title.Text = settlementInfo.EntityName.ToString();
			RefreshAffinityBackground(ref settlementInfo);
			// Each child decides its own visibility from the same flags and is refreshed only when
			// shown.
			if (currentConstruction.RefreshVisibility(flags))
			{
				currentConstruction.Refresh(ref settlementInfo);
			}
			if (detailCapsules.RefreshVisibility(flags))
			{
				detailCapsules.Refresh(ref settlementInfo);
			}
			RefreshAttachTerritoryModeToggle(ref settlementInfo);
			RefreshAbsorbCityButton(ref settlementInfo);
		}

		protected override void Load()
		{
			// Children load before the base Load, and events are attached after it. Unload removes
			// them before the base Unload.
			attachTerritoryModeToggle.LoadIfNecessary();
			absorbCityButton.LoadIfNecessary();
			detailCapsules.LoadIfNecessary();
			base.Load();
			attachTerritoryModeToggle.Switch += AttachTerritoryModeToggle_Switch;
			absorbCityButton.LeftClick += AbsorbCityButton_LeftClick;
			absorbCityButton.MouseEnter += AbsorbCityButton_MouseEnter;
			absorbCityButton.MouseLeave += AbsorbCityButton_MouseLeave;
			absorbCityTooltip.Bind(TooltipUtils.ActionControlsWithCosts, absorbCityTooltipTarget);
			detailCapsules.PositionOrSizeChange += DetailCapsules_PositionOrSizeChange;
		}

		protected override void Unload()
		{
			detailCapsules.PositionOrSizeChange -= DetailCapsules_PositionOrSizeChange;
			absorbCityTooltip.Unbind();
			attachTerritoryModeToggle.Switch -= AttachTerritoryModeToggle_Switch;
			absorbCityButton.LeftClick -= AbsorbCityButton_LeftClick;
			absorbCityButton.MouseEnter -= AbsorbCityButton_MouseEnter;
			absorbCityButton.MouseLeave -= AbsorbCityButton_MouseLeave;
			base.Unload();
		}

		private void RefreshAffinityBackground(ref SettlementInfo settlementInfo)
		{
			Color color = Color.clear;
			// Only the local empire's cities get a colour. UrbanCenter takes priority over
			// Economical, mapping to the culture or money upkeep-reduction colour.
			if (settlementInfo.EmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
			{
				UIResourceType uIResourceType = UIResourceType.None;
				if ((settlementInfo.CityFlags & SettlementInfo.Flags.UrbanCenter) != 0)
				{
					uIResourceType = UIResourceType.CultureUpkeepReduction;
				}
				else if ((settlementInfo.CityFlags & SettlementInfo.Flags.Economical) != 0)
				{
					uIResourceType = UIResourceType.MoneyUpkeepReduction;
				}
				if (uIResourceType != 0)
				{
					color = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(uIResourceType)?.Color ?? Color.clear;
				}
			}
			affinityBackgroundMaterialModifier.SetColor(color);
			// The background is hidden when the colour is fully transparent. This covers foreign
			// cities, cities with neither flag and a missing mapper.
			affinityBackgroundMaterialModifier.UITransform.VisibleSelf = color.a > float.Epsilon;
		}

		private void RefreshAttachTerritoryModeToggle(ref SettlementInfo settlementInfo)
		{
			// When the shared settlement-pin rule hides the toggle, nothing else about it is
			// updated.
			bool visible = AbstractSettlementPin.IsAttachTerritoryModeToggleShown(ref settlementInfo);
			attachTerritoryModeToggle.UITransform.VisibleSelf = visible;
			if (!visible)
			{
				return;
			}
			AllSettlementsWindow window = WindowsUtils.GetWindow<AllSettlementsWindow>();
			// The toggle is on only while the settlements window is shown, in merge mode, merging
			// this very settlement.
			bool isMergeModeActive = window.Shown && window.CurrentMode == AllSettlementsWindow.Mode.MergeTerritories && window.CurrentMergeTerritoriesCache.SettlementGuid == settlementInfo.SimulationEntityGUID;
			attachTerritoryModeToggle.State = isMergeModeActive;
			// The shared builder accumulates the tooltip: first the mode line, then any failure
			// texts.
			Utils.GameUtils.StringBuilder.Clear();
			bool isAbsorbCityModeVisible = Utils.GameUtils.Settlement.Merge.IsAbsorbCityModeVisible(ref settlementInfo);
			bool isAttachOutpostModeVisible = Utils.GameUtils.Settlement.Merge.IsAttachOutpostModeVisible(ref settlementInfo);
			// Absorb-city wording and picto win when both modes are visible. Otherwise the
			// attach-camp wording is used.
			if (isAbsorbCityModeVisible)
			{
				attachTerritoryModePicto.Texture = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(SettlementActionType.AbsorbCity)?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
				Utils.TextUtils.StartLocalize("%SettlementPinAttachTerritoryModeCityAbsorbCity").Translate(Utils.GameUtils.StringBuilder);
			}
			else
			{
				attachTerritoryModePicto.Texture = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(SettlementActionType.AttachTerritory)?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
				Utils.TextUtils.StartLocalize("%SettlementPinAttachTerritoryModeCityAttachCamp").Translate(Utils.GameUtils.StringBuilder);
			}
			FailureFlags failureFlags = (FailureFlags)0L;
			// Failures are gathered only while the mode is off, so an active mode can always be
			// switched off. They are filtered to the mode-disabling set, and any remaining bit
			// makes the toggle non-interactive.
			if (!isMergeModeActive)
			{
				if (isAbsorbCityModeVisible)
				{
					failureFlags |= settlementInfo.CanAbsorbAnyCitiesFailures;
				}
				if (isAttachOutpostModeVisible)
				{
					failureFlags |= settlementInfo.CanAttachAnyTerritoryFailures;
				}
				failureFlags &= Utils.GameUtils.Settlement.Merge.MergeTerritoriesModeDisablingFailureFlags;
				FailureUtils.GenerateFailures(failureFlags).Translate(Utils.GameUtils.StringBuilder);
			}
			attachTerritoryModeTooltip.Message = Utils.GameUtils.StringBuilder.ToString();
			attachTerritoryModeToggle.UITransform.InteractiveSelf = failureFlags == (FailureFlags)0L;
		}

		private void RefreshAbsorbCityButton(ref SettlementInfo settlementInfo)
		{
			FixedPoint cost = (FixedPoint)0;
			FailureFlags failures = (FailureFlags)0L;
			// Cost and failures come back from the same checks that decide visibility. Remaining
			// failures disable rather than hide the button.
			bool isButtonShown = IsAbsorbCityButtonShown(ref settlementInfo, out cost, out failures);
			absorbCityButton.UITransform.VisibleSelf = isButtonShown;
			if (!isButtonShown)
			{
				return;
			}
			absorbCityButton.UITransform.InteractiveSelf = failures == (FailureFlags)0L;
			// The same fixed action entry that IsAbsorbCityButtonShown reads. Its AttachWithMoney
			// decides whether the cost is shown as money or culture.
			ref SettlementActionInfo absorbCityActionInfo = ref Snapshots.SettlementCursorSnapshot.PresentationData.SettlementActionInfos[5];
			IFailureWorker<FailureFlags> failureWorker = FailureUtils.GenerateFailures(failures);
			string text = string.Empty;
			bool canAfford = true;
			// The formatted cost becomes the parameter of the matching cannot-afford failure text.
			// It also goes into the tooltip's cost for that currency, and the other currency is
			// zeroed.
			if (absorbCityActionInfo.AttachWithMoney)
			{
				text = Utils.FormatUtils.FormatMoneyCost(cost);
				canAfford = (failures & FailureFlags.CantAffordMoney) == 0;
				failureWorker.AppendParam(FailureFlags.CantAffordMoney, text);
				absorbCityTooltipTarget.MoneyInstantCost = cost;
				absorbCityTooltipTarget.CultureInstantCost = (FixedPoint)0;
			}
			else
			{
				text = Utils.FormatUtils.FormatCultureCost(cost);
				canAfford = (failures & FailureFlags.CantAffordCulture) == 0;
				failureWorker.AppendParam(FailureFlags.CantAffordCulture, text);
				absorbCityTooltipTarget.MoneyInstantCost = (FixedPoint)0;
				absorbCityTooltipTarget.CultureInstantCost = cost;
				absorbCityTooltipTarget.CanAffordCultureCost = canAfford;
			}
			absorbCityTooltipTarget.Failures = failureWorker.Translate();
			// Restyling happens only after the plain text was given to the failure message, so
			// only the label shows the unaffordable style.
			if (!canAfford)
			{
				text = Utils.FormatUtils.FormatAsUnaffordable(text);
			}
			absorbCityCostLabel.Text = text;
			absorbCityTooltip.OnContentChanged();
		}

		/// <summary>
		/// Shown only if a settlement cursor is active and its snapshot refreshed, and the cursor's
		/// settlement is a local-empire encampment other than this city. This city must also be
		/// among its adjacent absorb candidates, with neither the action's failures nor that
		/// candidate's hitting AbsorbCityHidingFailureFlags. On success, cost comes from the
		/// candidate and failures combine both sources.
		/// </summary>
		private bool IsAbsorbCityButtonShown(ref SettlementInfo settlementInfo, out FixedPoint cost, out FailureFlags failures)
		{
			cost = (FixedPoint)0;
			failures = (FailureFlags)0L;
			if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is SettlementCursor && Snapshots.SettlementCursorSnapshot.HasBeenRefreshedSinceStarted)
			{
				SettlementCursorSnapshot.Data presentationData = Snapshots.SettlementCursorSnapshot.PresentationData;
				SimulationEntityGUID simulationEntityGUID = settlementInfo.SimulationEntityGUID;
				if (presentationData.SettlementGUID == simulationEntityGUID)
				{
					return false;
				}
				if (presentationData.EmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex || presentationData.SettlementStatus != SettlementStatuses.Encampment)
				{
					return false;
				}
				ref SettlementActionInfo absorbCityActionInfo = ref presentationData.SettlementActionInfos[5];
				failures = absorbCityActionInfo.FailureFlags;
				if ((failures & AbsorbCityHidingFailureFlags) != 0)
				{
					return false;
				}
				// A negative index means this city is not among the cursor settlement's absorb
				// candidates.
				int absorbInfoIndex = presentationData.IndexOfAbsorbAdjacentCityInfo(simulationEntityGUID);
				if (absorbInfoIndex < 0)
				{
					return false;
				}
				ref MergeSettlementInfo absorbCityInfo = ref presentationData.AbsorbAdjacentCityInfo[absorbInfoIndex];
				cost = absorbCityInfo.Cost;
				failures |= absorbCityInfo.FailureFlags;
				return (failures & AbsorbCityHidingFailureFlags) == 0;
			}
			return false;
		}

		private void AttachTerritoryModeToggle_Switch(IUIToggle source, bool state)
		{
			client.SwitchAttachTerritoryMode(state);
		}

		/// <summary>
		/// Hovering starts the frontier preview for this settlement and records it, so leaving or
		/// Unbind can stop it.
		/// </summary>
		private void AbsorbCityButton_MouseEnter(IUIControl source, Vector2 mousePosition)
		{
			client.StartPreviewAttachTerritory();
			hasAttachTerritoryPreview = true;
		}

		private void AbsorbCityButton_MouseLeave(IUIControl source, Vector2 mousePosition)
		{
			if (hasAttachTerritoryPreview)
			{
				client?.StopPreviewAttachTerritory();
				hasAttachTerritoryPreview = false;
			}
		}

		private void AbsorbCityButton_LeftClick(IUIButton source)
		{
			// The tutorial is notified of the click before the merge order is requested.
			Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref absorbCityButton.Stamp);
			client.RequestAbsorbCity();
		}

		private void DetailCapsules_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
		{
			// Only size changes matter. The title's minimum auto-adjusted width then follows the
			// capsules' width.
			if (sizeChanged)
			{
				title.AutoAdjustWidthMin = detailCapsules.UITransform.Width;
			}
		}
	}
}
