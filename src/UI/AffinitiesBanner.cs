/*
 * Drives the affinity banner for the local empire: a title, a pictogram with its shadow, one
 * action control, an optional cost label, a radar element and two tooltips. PostLoad fills a table
 * of AffinityRefresher entries indexed by GameplayOrientation, and each entry carries the launch,
 * refresh, bind and unbind delegates from one affinity region of the class. Snapshot changes,
 * cursor changes, local empire changes and GodMode toggles all call Dirtyfy, and the Refresh that
 * follows picks the entry for the current faction's orientation, rebinds the action tooltip and
 * runs that entry's refresh delegate. Each refresh delegate reads its part of the
 * AffinityPanelSnapshot presentation data, fills its tooltip target with a title, a description
 * and translated failures, and shows either a one-shot button or an on/off toggle. Clicks go
 * through currentAffinityRefresherIndex back to the same entry's launch delegate, which posts a
 * sandbox order or changes the cursor.
 */
using System;
using System.Collections;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.UIFx;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Text;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using Presentation = Cyrotor.Mercury.Presentation.Presentation;
	using static Cyrotor.Mercury.UI.Utils;
	using static FailureUtils;
	using static FormatUtils;
	using static GameUtils;
	using static Presentation.Presentation;
	using static TextUtils;
	using static TutorialHelper;
	using static UIUtils;

	/// <summary>
	/// Split into one region per affinity plus a common region, and the affinity regions only touch
	/// the shared serialized fields and the show/hide helpers defined at the end of the class.
	/// </summary>
	public class AffinitiesBanner : GameWindow
	{

		#region Builder

		/// <summary>
		/// Reused tooltip target that RefreshBuilderAffinity rewrites on every refresh; it is what
		/// affinityActionTooltip displays while the Builder entry is the current one.
		/// </summary>
		private readonly AffinityActionTooltipTarget builderTooltipTarget = new AffinityActionTooltipTarget();
		/// <summary>
		/// Called by RefreshAffinity just before RefreshBuilderAffinity on every refresh, so the
		/// action tooltip always uses the action-controls-with-costs template with the Builder
		/// target.
		/// </summary>
		void BindBuilderAffinity()
		{
			affinityActionTooltip.Bind(TooltipUtils.ActionControlsWithCosts, builderTooltipTarget);
		}

		void UnbindBuilderAffinity()
		{
			affinityActionTooltip.Unbind();
		}

		/// <summary>
		/// Switching the toggle on and switching it off both post the same
		/// OrderToggleIndustryModeAt, because the order carries only the settlement and no target
		/// state.
		/// </summary>
		void LaunchBuilderAffinity(bool enableAffinity)
		{
			// The settlement is read from the snapshot at click time, not from the values captured
			// during the last refresh.
			var lastSettlementGuid = Snapshots.AffinityPanelSnapshot.PresentationData.LastSettlementGuid;
			SandboxManager.PostOrder(new OrderToggleIndustryModeAt()
			{
				SettlementGUID = lastSettlementGuid,
			});
		}

		/// <summary>
		/// Picks one of three displays: the mode locked by a cooldown, the mode active or idle on
		/// the selected settlement, or a prompt to select a city when no usable settlement is
		/// selected. After that it fills the tooltip, shows the toggle and updates the radar.
		/// </summary>
		void RefreshBuilderAffinity(ref EmpireInfo localEmpireInfo, ref AffinityRefresher affinityRefresher)
		{
			AffinityPanelSnapshot.Data affinityPresentationData = Snapshots.AffinityPanelSnapshot.PresentationData;
			ref BuilderAffinityInfo builderAffinityInfo = ref affinityPresentationData.BuilderAffinityInfo;

			string affinityTitleText = string.Empty;
			string affinityActionTitleString = affinityRefresher.OriginalAffinityActionTitle;
			string affinityActionDescriptionString = string.Empty;
			// A settlement counts only if its GUID is valid, it belongs to the local empire, and
			// the industry mode does not carry NotCompatibleWithFaction. Other failure flags do
			// not affect this test.
			bool hasValidLastSelectedSettlement = affinityPresentationData.LastSettlementGuid.IsValid
				&& affinityPresentationData.LastSettlementEmpireIndex == localEmpireInfo.EmpireIndex
				&& (builderAffinityInfo.IndustryMode.FailureFlags & (AffinityActionFailureFlags.NotCompatibleWithFaction)) == 0;
			// Decides whether the toggle can be clicked. For example, with RemainingCooldown 2 the
			// toggle still shows as on, but it cannot be clicked until the cooldown reaches zero
			// or below.
			bool isModeCompatibleWithSettlement = builderAffinityInfo.IndustryMode.IsValid && (builderAffinityInfo.RemainingCooldown <= 0);
			bool isActionToggledOn;
			bool isActionEffectDurationRadiusVisible = false;
			if (hasValidLastSelectedSettlement)
			{
				// While the cooldown runs, the toggle is shown as on, the radar is visible and the
				// title shows the locked message with the formatted remaining time.
				if (builderAffinityInfo.RemainingCooldown > 0)
				{
					isActionEffectDurationRadiusVisible = true;
					isActionToggledOn = true;
					string cooldownTimeString = FormatUtils.FormatDuration(FormatUtils.FormatRatio(builderAffinityInfo.RemainingCooldown, builderAffinityInfo.CooldownDuration));
					affinityTitleText = TextUtils.Localize("%AffinitiesBannerModeIsLockedTitle", cooldownTimeString);
				}
				else
				{
					isActionEffectDurationRadiusVisible = false;
					if (builderAffinityInfo.IsToggledOn)
					{
						// The title is set to the key itself because it needs no parameter. The
						// action title is cleared so the tooltip shows only the click-to-stop
						// hint.
						affinityTitleText = "%AffinitiesBannerModeActiveOnCityTitle";
						affinityActionTitleString = string.Empty;
						affinityActionDescriptionString = "%AffinitiesBannerClickToStop";
						isActionToggledOn = true;
					}
					else
					{
						isActionToggledOn = false;
					}
				}
			}
			else
			{
				// With no usable settlement, the tooltip asks the player to select a city. The
				// title shows a count only when at least one settlement is in industry mode: a
				// count of 3 fills the localized title with 3, and a count of 0 leaves the title
				// empty so the original title is used.
				isActionToggledOn = false;
				isActionEffectDurationRadiusVisible = false;
				affinityActionDescriptionString = "%AffinitiesBannerSelectACity";
				if(affinityPresentationData.NumberOfSettlementsInIndustryMode > 0)
				{
					affinityTitleText = TextUtils.Localize("%AffinitiesBannerBuilderNumberOfActiveModeOnCitiesTitle", affinityPresentationData.NumberOfSettlementsInIndustryMode);
				}
			}

			// An empty title means no state-specific title applied, so the entry's original title
			// is restored instead of keeping the text from the previous refresh.
			if (!string.IsNullOrEmpty(affinityTitleText))
			{
				affinityTitle.Text = affinityTitleText;
			}
			else
			{
				affinityTitle.Text = affinityRefresher.OriginalAffinityTitle;
			}

			affinityPicto.Texture = affinityRefresher.AffinityPictoTexture;
			affinityPictoShadow.Texture = affinityRefresher.AffinityPictoTexture;
			// The Builder banner never shows the cost label.
			affinityActionRessourcesTransform.VisibleSelf = false;

			builderTooltipTarget.Title = affinityActionTitleString;
			// No state-specific description was chosen, so the active description is localized
			// with the full cooldown duration as its parameter.
			if (string.IsNullOrEmpty(affinityActionDescriptionString))
			{
				builderTooltipTarget.Description = TextUtils.Localize(affinityRefresher.AffinityActiveDescription,
						FormatUtils.FormatDuration(builderAffinityInfo.CooldownDuration, false), true);
			}
			else
			{
				builderTooltipTarget.Description = affinityActionDescriptionString;
			}
			
			// Failure lines come from the industry mode's flags, and the UnderCooldown line gets
			// the formatted full cooldown duration as its parameter.
			var failureList = FailureUtils.GenerateFailures(builderAffinityInfo.IndustryMode.FailureFlags)
				.AppendParam(AffinityActionFailureFlags.UnderCooldown, FormatUtils.FormatDuration(builderAffinityInfo.CooldownDuration, false));
			builderTooltipTarget.Failures = failureList.Translate(useErrorColor: false);
			
			// Force tooltip update to refresh failures
			affinityActionTooltip.OnContentChanged();

			// The Builder action is a toggle, so the button is hidden first. Its FX is stopped as
			// well, so only the toggle's FX can play.
			HideActionButton();
			ShowActionToggle(isModeCompatibleWithSettlement, isActionToggledOn, ref affinityRefresher.AffinityActionPictoTexture, affinityRefresher.AffinityActionType);
			
			RefreshAffinityTooltip(ref affinityRefresher, ref localEmpireInfo);

			// The radar is visible only in the cooldown branch above.
			affinityActionRadarTransform.VisibleSelf = isActionEffectDurationRadiusVisible;
		}

		#endregion

		#region Cultural

		/// <summary>
		/// Tooltip target for the Cultural entry, filled by RefreshCulturalAffinity.
		/// </summary>
		private readonly AffinityActionTooltipTarget culturalTooltipTarget = new AffinityActionTooltipTarget();
		void BindCulturalAffinity()
		{
			affinityActionTooltip.Bind(TooltipUtils.ActionControlsWithCosts, culturalTooltipTarget);
		}

		void UnbindCulturalAffinity()
		{
			affinityActionTooltip.Unbind();
		}

		/// <summary>
		/// Turning the toggle on switches to the influence bomb society cursor, and turning it off
		/// calls Back on whatever cursor is current. The cursor change comes back through
		/// OnCursorChange, which marks the banner dirty.
		/// </summary>
		void LaunchCulturalAffinity(bool enableAffinity)
		{
			if (enableAffinity)
			{
				Presentation.PresentationCursorController.ChangeToInfluenceBombSocietyCursor();
			}
			else
			{
				Presentation.PresentationCursorController.CurrentCursor.Back();
			}
		}

		void RefreshCulturalAffinity(ref EmpireInfo localEmpireInfo, ref AffinityRefresher affinityRefresher)
		{
			ref CulturalAffinityInfo culturalAffinityInfo = ref Snapshots.AffinityPanelSnapshot.PresentationData.CulturalAffinityInfo;

			affinityTitle.Text = affinityRefresher.OriginalAffinityTitle;
			affinityPicto.Texture = affinityRefresher.AffinityPictoTexture;
			affinityPictoShadow.Texture = affinityRefresher.AffinityPictoTexture;
			// The cost label appears only when the cultural action is valid; otherwise its text is
			// left as it was.
			bool isModeUnlock = culturalAffinityInfo.CulturalAffinityAction.IsValid;
			affinityActionRessourcesTransform.VisibleSelf = isModeUnlock;
			if (isModeUnlock)
			{
				affinityActionRessourcesLabel.Text = FormatUtils.FormatCost(culturalAffinityInfo.CultureAffinityActionCost, UIResourceType.Culture);
			}

			culturalTooltipTarget.Title = affinityRefresher.OriginalAffinityActionTitle;
			culturalTooltipTarget.Description = affinityRefresher.OriginalAffinityActionDescription;
			// Failure lines take the action cost and the cooldown amount as parameters for their
			// matching flags.
			var failureList = FailureUtils.GenerateFailures(culturalAffinityInfo.CulturalAffinityAction.FailureFlags)
				.AppendParam(AffinityActionFailureFlags.NotEnoughCultureCost, FormatUtils.FormatAmount(culturalAffinityInfo.CultureAffinityActionCost))
				.AppendParam(AffinityActionFailureFlags.UnderCooldown, FormatUtils.FormatAmount(culturalAffinityInfo.CultureAffinityCooldown, false));
			culturalTooltipTarget.Failures = failureList.Translate(useErrorColor: false);

			// Force tooltip update to refresh failures
			affinityActionTooltip.OnContentChanged();

			// The toggle's on state is taken from the cursor type rather than from any stored
			// flag, so it matches whatever cursor is active after an external cursor change.
			bool isInCulturalAbilitySocietyCursor = Presentation.PresentationCursorController.CurrentCursor is CulturalAffinityAbilitySocietyCursor;

			HideActionButton();
			// The tag action type is fixed to Ability here instead of using the entry's
			// AffinityActionType.
			ShowActionToggle(isModeUnlock, isInCulturalAbilitySocietyCursor, ref affinityRefresher.AffinityActionPictoTexture, AffinityActionType.Ability);

			RefreshAffinityTooltip(ref affinityRefresher, ref localEmpireInfo);
			
			// The Cultural banner never shows the radar.
			affinityActionRadarTransform.VisibleSelf = false;
		}

		#endregion

		#region Expansionist

		/// <summary>
		/// The Expansionist entry uses the plain title-and-description tooltip template instead of
		/// the action-controls-with-costs one.
		/// </summary>
		private readonly TitleAndDescription expansionistTooltipTarget = new TitleAndDescription();
		void BindExpansionistAffinity()
		{
			affinityActionTooltip.Bind(TooltipUtils.TitleAndDescription, expansionistTooltipTarget);
		}

		void UnbindExpansionistAffinity()
		{
			affinityActionTooltip.Unbind();
		}

		/// <summary>
		/// The steal-territory cursor is opened for the entity GUID held by ArmyCursorSnapshot, not
		/// for the LastArmyGuid that the refresh checks.
		/// </summary>
		void LaunchExpansionistAffinity(bool enableAffinity)
		{
			if (enableAffinity)
			{
				Presentation.PresentationCursorController.ChangeToArmyStealTerritoryCursor(Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID);
			}
			else
			{
				Presentation.PresentationCursorController.CurrentCursor.Back();
			}
		}

		void RefreshExpansionistAffinity(ref EmpireInfo localEmpireInfo, ref AffinityRefresher affinityRefresher)
		{
			affinityPicto.Texture = affinityRefresher.AffinityPictoTexture;
			affinityPictoShadow.Texture = affinityRefresher.AffinityPictoTexture;
			affinityActionRessourcesTransform.VisibleSelf = false;

			ref ExpansionistAffinityInfo expansionistAffinityInfo = ref Snapshots.AffinityPanelSnapshot.PresentationData.ExpansionistAffinityInfo;
			ref AffinityActionInfo armyStealTerritory = ref expansionistAffinityInfo.ArmyStealTerritory;
			// An army is usable only if LastArmyGuid is valid and the steal action does not carry
			// NotCompatibleWithArmy.
			bool isValidArmy = Snapshots.AffinityPanelSnapshot.PresentationData.LastArmyGuid.IsValid && (armyStealTerritory.FailureFlags & (AffinityActionFailureFlags.NotCompatibleWithArmy)) == 0;
			if (isValidArmy)
			{
				// The remaining-turns title appears only when a usable army is currently stealing
				// territory; every other case falls back to the original title.
				if (expansionistAffinityInfo.IsArmyStealingTerritory)
				{
					string turnsRemaining = FormatUtils.FormatDuration(expansionistAffinityInfo.CurrentTerritoryTurnRemaining, false);
					affinityTitle.Text = TextUtils.Localize("%AffinitiesBannerExpansionistStealTerritoryRemainingDurationTitle", turnsRemaining);
				}
				else
				{
					affinityTitle.Text = affinityRefresher.OriginalAffinityTitle;
				}
			}
			else
			{
				affinityTitle.Text = affinityRefresher.OriginalAffinityTitle;
			}

			// The description and the radar depend only on IsArmyStealingTerritory, whether or not
			// the army test above passed.
			if (expansionistAffinityInfo.IsArmyStealingTerritory)
			{
				string initialTurns = FormatUtils.FormatDuration(expansionistAffinityInfo.InitialTerritoryTurnRemaining, false);
				expansionistTooltipTarget.Description = TextUtils.Localize("%AffinityActionTypeArmyStealTerritorySpecificDescription", initialTurns, true);
				affinityActionRadarTransform.VisibleSelf = true;
			}
			else
			{
				expansionistTooltipTarget.Description = affinityRefresher.OriginalAffinityActionDescription;
				affinityActionRadarTransform.VisibleSelf = false;
			}
			expansionistTooltipTarget.Title = affinityRefresher.AffinityActiveTitle;

			var failureList = FailureUtils.GenerateFailures(armyStealTerritory.FailureFlags)
				.AppendParam(AffinityActionFailureFlags.UnderCooldown, (float)expansionistAffinityInfo.Cooldown);
			expansionistTooltipTarget.Failures = failureList.Translate(useErrorColor: false);

			// Force tooltip update to refresh failures
			affinityActionTooltip.OnContentChanged();

			bool isInArmyStealTerritoryCursor = Presentation.PresentationCursorController.CurrentCursor is ArmyStealTerritoryCursor;

			HideActionButton();
			// The toggle can be clicked when the steal action is valid, and it shows as on while
			// the steal-territory cursor is active.
			ShowActionToggle(armyStealTerritory.IsValid, isInArmyStealTerritoryCursor, ref affinityRefresher.AffinityActionPictoTexture, AffinityActionType.ArmyStealTerritory);

			RefreshAffinityTooltip(ref affinityRefresher, ref localEmpireInfo);
		}
		#endregion

		#region Farmer

		/// <summary>
		/// Tooltip target for the Farmer steal-population tooltip; besides the text, it holds the
		/// cost, whether that cost can be paid, and the settlement.
		/// </summary>
		private readonly AffinityStealPopulationTooltipTarget stealPopulationTooltipTarget = new AffinityStealPopulationTooltipTarget();
		void BindFarmerAffinity()
		{
			affinityActionTooltip.Bind(TooltipUtils.AffinityStealPopulation, stealPopulationTooltipTarget);
		}

		void UnbindFarmerAffinity()
		{
			affinityActionTooltip.Unbind();
		}

		/// <summary>
		/// A one-shot order for the last selected settlement; the button always calls this with
		/// true.
		/// </summary>
		void LaunchFarmerAffinity(bool enableAffinity)
		{
			var lastSettlementGuid = Snapshots.AffinityPanelSnapshot.PresentationData.LastSettlementGuid;
			SandboxManager.PostOrder(new OrderStealPopulationWithFarmerAffinity()
			{
				SettlementGUID = lastSettlementGuid,
			});
		}
		/// <summary>
		/// Uses the one-shot button, and shows the cost label in every case except when the action
		/// is affordable but invalid.
		/// </summary>
		void RefreshFarmerAffinity(ref EmpireInfo localEmpireInfo, ref AffinityRefresher affinityRefresher)
		{
			affinityTitle.Text = affinityRefresher.OriginalAffinityTitle;
			affinityPicto.Texture = affinityRefresher.AffinityPictoTexture;
			affinityPictoShadow.Texture = affinityRefresher.AffinityPictoTexture;

			ref FarmerAffinityInfo farmerAffinityInfo = ref Snapshots.AffinityPanelSnapshot.PresentationData.FarmerAffinityInfo;

			// Treats the action as unlocked when the NotEnoughInfluenceCost flag is absent.
			bool isActionUnlock = (farmerAffinityInfo.StealPopulation.FailureFlags & AffinityActionFailureFlags.NotEnoughInfluenceCost) == 0;

			bool isModeCompatibleWithSettlement = farmerAffinityInfo.StealPopulation.IsValid;
			// Worked cases: unaffordable gives a visible label; affordable and valid gives a
			// visible label; affordable but invalid gives a hidden label.
			if (isActionUnlock)
			{
				if (isModeCompatibleWithSettlement)
				{
					affinityActionRessourcesTransform.VisibleSelf = true;
				}
				else
				{
					affinityActionRessourcesTransform.VisibleSelf = false;
				}
			}
			else
			{
				affinityActionRessourcesTransform.VisibleSelf = true;
			}
			// The label text is updated even when the label is hidden, so it is current if the
			// label appears on a later refresh.
			affinityActionRessourcesLabel.Text = FormatUtils.FormatCultureCost(farmerAffinityInfo.FarmerAffinityInfluenceCost);

			stealPopulationTooltipTarget.Title = affinityRefresher.OriginalAffinityActionTitle;
			stealPopulationTooltipTarget.Description = affinityRefresher.OriginalAffinityActionDescription;
			stealPopulationTooltipTarget.CultureInstantCost = farmerAffinityInfo.FarmerAffinityInfluenceCost;
			stealPopulationTooltipTarget.CanAffordCultureCost = (farmerAffinityInfo.StealPopulation.FailureFlags & AffinityActionFailureFlags.NotEnoughInfluenceCost) == 0;
			// The last selected settlement is passed so the tooltip can refer to the settlement
			// the order would target.
			stealPopulationTooltipTarget.SettlementGUID = Snapshots.AffinityPanelSnapshot.PresentationData.LastSettlementGuid;

			var failureList = FailureUtils.GenerateFailures(farmerAffinityInfo.StealPopulation.FailureFlags)
				.AppendParam(AffinityActionFailureFlags.UnderCooldown, (float)farmerAffinityInfo.FarmerAffinityCooldown);
			stealPopulationTooltipTarget.Failures = failureList.Translate(useErrorColor: false);
			
			// Force tooltip update to refresh failures
			affinityActionTooltip.OnContentChanged();
			
			// The Farmer action is a button, so the toggle is hidden and its FX stopped.
			ShowActionButton(farmerAffinityInfo.StealPopulation.IsValid, ref affinityRefresher.AffinityActionPictoTexture, affinityRefresher.AffinityActionType);
			HideActionToggle();
			
			RefreshAffinityTooltip(ref affinityRefresher, ref localEmpireInfo);
		}

		#endregion

		#region Merchant

		/// <summary>
		/// Tooltip target for the Merchant entry, using the plain title-and-description template.
		/// </summary>
		private readonly TitleAndDescription merchantTooltipTarget = new TitleAndDescription();

		void BindMerchantAffinity()
		{
			affinityActionTooltip.Bind(TooltipUtils.TitleAndDescription, merchantTooltipTarget);
		}

		void UnbindMerchantAffinity()
		{
			affinityActionTooltip.Unbind();
		}

		/// <summary>
		/// Turning the toggle on switches to the resource deposit investment cursor, and turning it
		/// off calls Back on the current cursor.
		/// </summary>
		void LaunchMerchantAffinity(bool enableAffinity)
		{
			if (enableAffinity)
			{
				Presentation.PresentationCursorController.ChangeToResourceDepositInvestmentCursor();
			}
			else
			{
				Presentation.PresentationCursorController.CurrentCursor.Back();
			}
		}

		void RefreshMerchantAffinity(ref EmpireInfo localEmpireInfo, ref AffinityRefresher affinityRefresher)
		{
			affinityTitle.Text = affinityRefresher.OriginalAffinityTitle;
			affinityPicto.Texture = affinityRefresher.AffinityPictoTexture;
			affinityPictoShadow.Texture = affinityRefresher.AffinityPictoTexture;

			ref MerchantAffinityInfo merchantAffinityInfo = ref Snapshots.AffinityPanelSnapshot.PresentationData.MerchantAffinityInfo;

			// The Merchant banner never shows the cost label; the investment cost appears only as
			// a parameter of a failure line.
			affinityActionRessourcesTransform.VisibleSelf = false;
			merchantTooltipTarget.Title = affinityRefresher.OriginalAffinityActionTitle;
			merchantTooltipTarget.Description = affinityRefresher.OriginalAffinityActionDescription;

			// The cooldown turns and the investment cost fill the UnderCooldown and
			// NotEnoughCultureCost lines.
			var failureList = FailureUtils.GenerateFailures(merchantAffinityInfo.InvestmentActionInfo.FailureFlags)
				.AppendParam(AffinityActionFailureFlags.UnderCooldown, FormatUtils.FormatAmount(merchantAffinityInfo.NumberOfTurnInCooldown, false))
				.AppendParam(AffinityActionFailureFlags.NotEnoughCultureCost, FormatUtils.FormatCost(merchantAffinityInfo.InvestmentCost));
			merchantTooltipTarget.Failures = failureList.Translate(useErrorColor: false);

			// Force tooltip update to refresh failures
			affinityActionTooltip.OnContentChanged();
			
			bool isInvestModeCompatibleWithFaction = merchantAffinityInfo.InvestmentActionInfo.IsValid;

			// As in the Cultural case, the toggle state comes from the active cursor type.
			bool isResourceInvestmentCursor = Presentation.PresentationCursorController.CurrentCursor is ResourceDepositeInvestmentCursor;

			HideActionButton();
			ShowActionToggle(isInvestModeCompatibleWithFaction, isResourceInvestmentCursor, ref affinityRefresher.AffinityActionPictoTexture, AffinityActionType.InvestInResourceDeposit);

			RefreshAffinityTooltip(ref affinityRefresher, ref localEmpireInfo);
			
			affinityActionRadarTransform.VisibleSelf = false;
		}
		#endregion

		#region Scientist

		/// <summary>
		/// Tooltip target for the Scientist entry.
		/// </summary>
		private readonly AffinityActionTooltipTarget scientistTooltipTarget = new AffinityActionTooltipTarget();
		void BindScientistAffinity()
		{
			affinityActionTooltip.Bind(TooltipUtils.ActionControlsWithCosts, scientistTooltipTarget);
		}

		void UnbindScientistAffinity()
		{
			affinityActionTooltip.Unbind();
		}

		/// <summary>
		/// Like the Builder launch, posts the same OrderToggleScienceModeAt for both toggle
		/// directions.
		/// </summary>
		void LaunchScientistAffinity(bool enableAffinity)
		{
			var lastSettlementGuid = Snapshots.AffinityPanelSnapshot.PresentationData.LastSettlementGuid;
			SandboxManager.PostOrder(new OrderToggleScienceModeAt()
			{
				SettlementGUID = lastSettlementGuid,
			});
		}

		/// <summary>
		/// Follows the same three-way logic as RefreshBuilderAffinity, but uses the science mode,
		/// its cooldown and NumberOfSettlementsInScienceMode.
		/// </summary>
		void RefreshScientistAffinity(ref EmpireInfo localEmpireInfo, ref AffinityRefresher affinityRefresher)
		{
			ref ScientistAffinityInfo scientistAffinityInfo = ref Snapshots.AffinityPanelSnapshot.PresentationData.ScientistAffinityInfo;
			AffinityPanelSnapshot.Data affinityPresentationData = Snapshots.AffinityPanelSnapshot.PresentationData;

			string affinityTitleText = string.Empty;
			string affinityActionTitleString = affinityRefresher.OriginalAffinityActionTitle;
			string affinityActionDescriptionString = string.Empty;
			bool hasValidLastSelectedSettlement = affinityPresentationData.LastSettlementGuid.IsValid
				&& affinityPresentationData.LastSettlementEmpireIndex == localEmpireInfo.EmpireIndex
				&& (scientistAffinityInfo.ScienceMode.FailureFlags & (AffinityActionFailureFlags.NotCompatibleWithFaction)) == 0;
			// The cooldown is read once and used both to decide whether the toggle can be clicked
			// and to choose the locked branch.
			int remainingCooldown = scientistAffinityInfo.RemainingCooldown;
			bool isScienceModeCompatibleWithSettlement = scientistAffinityInfo.ScienceMode.IsValid && (remainingCooldown <= 0);
			bool isActionToggledOn;
			bool isActionEffectDurationRadiusVisible = false;
			if (hasValidLastSelectedSettlement)
			{
				if (remainingCooldown > FixedPoint.Zero)
				{
					isActionEffectDurationRadiusVisible = true;
					isActionToggledOn = true;
					string cooldownTimeString = FormatUtils.FormatDuration(FormatUtils.FormatRatio(scientistAffinityInfo.RemainingCooldown, scientistAffinityInfo.CooldownDuration));
					affinityTitleText = TextUtils.Localize("%AffinitiesBannerModeIsLockedTitle", cooldownTimeString);
				}
				else
				{
					isActionEffectDurationRadiusVisible = false;
					if (scientistAffinityInfo.IsToggledOn)
					{
						affinityTitleText = "%AffinitiesBannerModeActiveOnCityTitle";
						affinityActionTitleString = string.Empty;
						affinityActionDescriptionString = "%AffinitiesBannerClickToStop";
						isActionToggledOn = true;
					}
					else
					{
						isActionToggledOn = false;
					}
				}
			}
			else
			{
				isActionToggledOn = false;
				isActionEffectDurationRadiusVisible = false;
				// Without a usable settlement the player is asked to select a city, and the title
				// shows how many settlements are in science mode when that count is above zero.
				affinityActionDescriptionString = "%AffinitiesBannerSelectACity";
				if(affinityPresentationData.NumberOfSettlementsInScienceMode > 0)
				{
					affinityTitleText = TextUtils.Localize("%AffinitiesBannerScientistNumberOfActiveModeOnCitiesTitle", affinityPresentationData.NumberOfSettlementsInScienceMode);
				}
			}

			if (!string.IsNullOrEmpty(affinityTitleText))
			{
				affinityTitle.Text = affinityTitleText;
			}
			else
			{
				affinityTitle.Text = affinityRefresher.OriginalAffinityTitle;
			}

			affinityPicto.Texture = affinityRefresher.AffinityPictoTexture;
			affinityPictoShadow.Texture = affinityRefresher.AffinityPictoTexture;
			affinityActionRessourcesTransform.VisibleSelf = false;

			scientistTooltipTarget.Title = affinityActionTitleString;
			if (string.IsNullOrEmpty(affinityActionDescriptionString))
			{
				scientistTooltipTarget.Description = TextUtils.Localize(affinityRefresher.AffinityActiveDescription,
						FormatUtils.FormatDuration(scientistAffinityInfo.CooldownDuration, false), true);
			}
			else
			{
				scientistTooltipTarget.Description = affinityActionDescriptionString;
			}
			
			// The UnderCooldown line gets the full cooldown duration, not the remaining time.
			var failureList = FailureUtils.GenerateFailures(scientistAffinityInfo.ScienceMode.FailureFlags)
				.AppendParam(AffinityActionFailureFlags.UnderCooldown, FormatUtils.FormatDuration(scientistAffinityInfo.CooldownDuration, false));
			scientistTooltipTarget.Failures = failureList.Translate(useErrorColor: false);
			
			// Force tooltip update to refresh failures
			affinityActionTooltip.OnContentChanged();

			HideActionButton();
			ShowActionToggle(isScienceModeCompatibleWithSettlement, isActionToggledOn, ref affinityRefresher.AffinityActionPictoTexture, affinityRefresher.AffinityActionType);
			
			RefreshAffinityTooltip(ref affinityRefresher, ref localEmpireInfo);

			// The radar is visible only while the science mode is locked by its cooldown.
			affinityActionRadarTransform.VisibleSelf = isActionEffectDurationRadiusVisible;
		}

		#endregion

		#region Warmonger

		/// <summary>
		/// Tooltip target for raising reservists; it holds the unit definition, the population cost
		/// and whether that cost can be paid.
		/// </summary>
		private readonly AffinityRaiseReservistTooltipTarget raiseReservistTooltipTarget = new AffinityRaiseReservistTooltipTarget();

		void BindWarmongerAffinity()
		{
			affinityActionTooltip.Bind(TooltipUtils.AffinityRaiseReservist, raiseReservistTooltipTarget);
		}

		void UnbindWarmongerAffinity()
		{
			affinityActionTooltip.Unbind();
		}

		/// <summary>
		/// A one-shot order that raises a reservist army at the last selected settlement.
		/// </summary>
		void LaunchWarmongerAffinity(bool enableAffinity)
		{
			var lastSettlementGuid = Snapshots.AffinityPanelSnapshot.PresentationData.LastSettlementGuid;
			SandboxManager.PostOrder(new OrderRaiseSettlementReservistArmy()
			{
				SettlementGUID = lastSettlementGuid,
			});
		}

		void RefreshWarmongerAffinity(ref EmpireInfo localEmpireInfo, ref AffinityRefresher affinityRefresher)
		{
			affinityTitle.Text = affinityRefresher.OriginalAffinityTitle;
			affinityPicto.Texture = affinityRefresher.AffinityPictoTexture;
			affinityPictoShadow.Texture = affinityRefresher.AffinityPictoTexture;

			ref MilitaristAffinityInfo militaristAffinityInfo = ref Snapshots.AffinityPanelSnapshot.PresentationData.MilitaristAffinityInfo;
			// The population cost is read once and used for the failure line, the tooltip and the
			// cost label.
			FixedPoint raiseReservistArmyPopulationInstantCost = militaristAffinityInfo.RaiseReservistArmyPopulationInstantCost;

			raiseReservistTooltipTarget.Title = affinityRefresher.AffinityActiveTitle;
			string citizenCost = FormatUtils.FormatCost(raiseReservistArmyPopulationInstantCost);
			var failureList = FailureUtils.GenerateFailures(militaristAffinityInfo.RaiseReservistArmy.FailureFlags)
				.AppendParam(AffinityActionFailureFlags.NotEnoughPopulationCost, citizenCost)
				.AppendParam(AffinityActionFailureFlags.UnderCooldown, FormatUtils.FormatAmount(militaristAffinityInfo.RaiseReservistCooldown, false));
			raiseReservistTooltipTarget.Failures = failureList.Translate(useErrorColor: false);
			raiseReservistTooltipTarget.Description = affinityRefresher.AffinityActiveDescription;
			raiseReservistTooltipTarget.ConstructibleDefinition = militaristAffinityInfo.ReservistArmyUnitDefinition;
			raiseReservistTooltipTarget.PopulationInstantCost = raiseReservistArmyPopulationInstantCost;
			// The population cost counts as affordable only when NotEnoughPopulationCost is absent
			// from the action's flags.
			raiseReservistTooltipTarget.CanAffordPopulationCost = (militaristAffinityInfo.RaiseReservistArmy.FailureFlags & AffinityActionFailureFlags.NotEnoughPopulationCost) == 0;

			// A zero cost hides the label, and any other cost shows it formatted as a population
			// cost.
			if (raiseReservistArmyPopulationInstantCost != FixedPoint.Zero)
			{
				affinityActionRessourcesTransform.VisibleSelf = true;
				affinityActionRessourcesLabel.Text = FormatUtils.FormatPopulationCost(raiseReservistArmyPopulationInstantCost);
			}
			else
			{
				affinityActionRessourcesTransform.VisibleSelf = false;
			}

			// Force tooltip update to refresh failures
			affinityActionTooltip.OnContentChanged();

			// The button can be clicked only when RaiseReservistArmy is valid, and the toggle is
			// hidden in its place.
			ShowActionButton(militaristAffinityInfo.RaiseReservistArmy.IsValid, ref affinityRefresher.AffinityActionPictoTexture, affinityRefresher.AffinityActionType);
			HideActionToggle();

			RefreshAffinityTooltip(ref affinityRefresher, ref localEmpireInfo);
			
			affinityActionRadarTransform.VisibleSelf = false;
		}

		#endregion

		#region Common AffinityPanel logic

		/// <summary>
		/// Target for the general affinity tooltip. It is bound in Load and again on each local
		/// empire change, and RefreshAffinityTooltip fills it after every affinity refresh.
		/// </summary>
		private AffinityTooltipTarget tooltipTarget = new AffinityTooltipTarget();

		[SerializeField]
		private UILabel affinityTitle;
		[SerializeField]
		private UIImage affinityPicto;
		[SerializeField]
		private UIImage affinityPictoShadow;

		[Header("Action")]
		[SerializeField]
		private UIButton affinityActionButton;
		[SerializeField]
		private UIToggle affinityActionToggle;
		[SerializeField]
		private UIImage affinityActionButtonPicto;
		[SerializeField]
		private UIImage affinityActionTogglePicto;
		[SerializeField]
		private UITransform affinityActionRessourcesTransform;
		[SerializeField]
		private UITransform affinityActionRadarTransform;
		[SerializeField]
		private UILabel affinityActionRessourcesLabel;
		[SerializeField]
		private UIFxRenderer affinityActionButtonFxRenderer;
		[SerializeField]
		private UIFxRenderer affinityActionToggleFxRenderer;
		[SerializeField]
		private StyleAdditionalTagListeners backgroundTagListeners;

		[Header("Tooltips")]
		[SerializeField]
		private UITooltip tooltip;
		[SerializeField]
		private UITooltip affinityActionTooltip;

		/// <summary>
		/// Passed by ref to the FXUtils calls, which use them to record whether each FX renderer is
		/// currently playing.
		/// </summary>
		private bool isAffinityActionButtonFxPlaying;
		private bool isAffinityActionToggleFxPlaying;

		/// <summary>
		/// Each subscription made here is removed in OnPresentationShuttingDown, and every event
		/// only marks the banner dirty.
		/// </summary>
		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			Snapshots.AffinityPanelSnapshot.PresentationDataChanged += Dirtyfy;
			Snapshots.GameSnapshot.PresentationDataChanged += Dirtyfy;
			GodMode.Toggled += GodMode_Toggled;
		}

		public override void OnPresentationShuttingDown()
		{
			Snapshots.AffinityPanelSnapshot.PresentationDataChanged -= Dirtyfy;
			Snapshots.GameSnapshot.PresentationDataChanged -= Dirtyfy;
			GodMode.Toggled -= GodMode_Toggled;

			base.OnPresentationShuttingDown();
		}

		/// <summary>
		/// Marks the banner dirty so the next Refresh picks the entry for the new empire's faction,
		/// and binds the general tooltip again.
		/// </summary>
		public override void OnLocalEmpireChange(int localEmpireIndex)
		{
			base.OnLocalEmpireChange(localEmpireIndex);
			Dirtyfy();
			tooltip.Bind(TooltipUtils.Affinity, tooltipTarget, tooltipTarget);
		}

		/// <summary>
		/// Needed by the Cultural, Expansionist and Merchant entries, whose toggle state follows
		/// the active cursor type.
		/// </summary>
		public override void OnCursorChange(Cyrotor.Mercury.Presentation.Cursor cursor)
		{
			base.OnCursorChange(cursor);
			Dirtyfy();
		}

		/// <summary>
		/// One slot for each GameplayOrientation value from 0 to 6, indexed by the orientation cast
		/// to int; PostLoad fills the slots.
		/// </summary>
		private AffinityRefresher[] affinityRefreshers = new AffinityRefresher[7];
		/// <summary>
		/// Holds -1 while no entry is bound. RefreshAffinity sets it, and the click handlers index
		/// the table with it.
		/// </summary>
		private int currentAffinityRefresherIndex = -1;

		/// <summary>
		/// The child tooltips and controls are loaded before base.Load, and only then are they
		/// bound and their events hooked.
		/// </summary>
		protected override void Load()
		{
			tooltip.LoadIfNecessary();
			affinityActionTooltip.LoadIfNecessary();
			affinityActionToggle.LoadIfNecessary();
			affinityActionButton.LoadIfNecessary();

			base.Load();

			tooltip.Bind(TooltipUtils.Affinity, tooltipTarget, tooltipTarget);
			affinityActionToggle.Switch += AffinityActionToggle_Switch;
			affinityActionButton.LeftClick += AffinityActionButton_LeftClick;
			backgroundTagListeners.Reload();
		}

		/// <summary>
		/// Undoes what Load set up: it unhooks the click events, unloads the tag listeners and
		/// unbinds both tooltips.
		/// </summary>
		protected override void Unload()
		{
			affinityActionButton.LeftClick -= AffinityActionButton_LeftClick;
			affinityActionToggle.Switch -= AffinityActionToggle_Switch;
			backgroundTagListeners.Unload();
			affinityActionTooltip.Unbind();
			tooltip.Unbind();
			base.Unload();
		}

		/// <summary>
		/// Builds the refreshers by casting each slot index to GameplayOrientation and choosing the
		/// region's delegates and action type for it.
		/// </summary>
		protected override IEnumerator PostLoad()
		{
			yield return base.PostLoad();

			int affinityRefreshers_length = affinityRefreshers.Length;
			for (int i = 0; i < affinityRefreshers_length; i++)
			{
				var gameplayOrientation = (GameplayOrientation)i;
				switch (gameplayOrientation)
				{
					case GameplayOrientation.Expansionist:
						affinityRefreshers[i] = new AffinityRefresher(gameplayOrientation, AffinityActionType.ArmyStealTerritory, LaunchExpansionistAffinity, RefreshExpansionistAffinity, BindExpansionistAffinity, UnbindExpansionistAffinity);
						break;
					case GameplayOrientation.Warmonger:
						affinityRefreshers[i] = new AffinityRefresher(gameplayOrientation, AffinityActionType.RaiseSettlementReservistArmy, LaunchWarmongerAffinity, RefreshWarmongerAffinity, BindWarmongerAffinity, UnbindWarmongerAffinity);
						break;
					case GameplayOrientation.Scientist:
						affinityRefreshers[i] = new AffinityRefresher(gameplayOrientation, AffinityActionType.ScientistMode, LaunchScientistAffinity, RefreshScientistAffinity, BindScientistAffinity, UnbindScientistAffinity);
						break;
					case GameplayOrientation.Farmer:
						affinityRefreshers[i] = new AffinityRefresher(gameplayOrientation, AffinityActionType.StealPopulationWithAffinity, LaunchFarmerAffinity, RefreshFarmerAffinity, BindFarmerAffinity, UnbindFarmerAffinity);
						break;
					case GameplayOrientation.Builder:
						affinityRefreshers[i] = new AffinityRefresher(gameplayOrientation, AffinityActionType.BuilderMode, LaunchBuilderAffinity, RefreshBuilderAffinity, BindBuilderAffinity, UnbindBuilderAffinity);
						break;
					case GameplayOrientation.Cultural:
						affinityRefreshers[i] = new AffinityRefresher(gameplayOrientation, AffinityActionType.InfluenceBomb, LaunchCulturalAffinity, RefreshCulturalAffinity, BindCulturalAffinity, UnbindCulturalAffinity);
						break;
					case GameplayOrientation.Merchant:
						affinityRefreshers[i] = new AffinityRefresher(gameplayOrientation, AffinityActionType.InvestInResourceDeposit, LaunchMerchantAffinity, RefreshMerchantAffinity, BindMerchantAffinity, UnbindMerchantAffinity);
						break;
					// An orientation with no case leaves its slot at its default value and only
					// logs a warning.
					default:
						Diagnostics.LogWarning($"Affinity {gameplayOrientation} not implemented.");
						break;
				}
			}
		}

		/// <summary>
		/// Stops both FX, unbinds the current entry when its index is above zero, and resets the
		/// index to -1 so the next refresh starts unbound.
		/// </summary>
		protected override void PreUnload()
		{
			FXUtils.StopFX(affinityActionButtonFxRenderer, ref this.isAffinityActionButtonFxPlaying);
			FXUtils.StopFX(affinityActionToggleFxRenderer, ref this.isAffinityActionToggleFxPlaying);

			if(currentAffinityRefresherIndex > 0)
			{
				ref var otherRefresher = ref affinityRefreshers[currentAffinityRefresherIndex];
				otherRefresher.UnbindAffinity();
			}
			currentAffinityRefresherIndex = -1;
			base.PreUnload();
		}

		/// <summary>
		/// The window is not shown until the affinity snapshot has refreshed at least once, so the
		/// first Refresh reads populated presentation data.
		/// </summary>
		protected override bool IsReadyForShowing()
		{
			return base.IsReadyForShowing() && Snapshots.AffinityPanelSnapshot.HasBeenRefreshedSinceStarted;
		}

		protected override void Refresh()
		{
			base.Refresh();
			RefreshAffinity();
		}

		/// <summary>
		/// The button always launches with true, which is all the one-shot Farmer and Warmonger
		/// launches need.
		/// </summary>
		private void AffinityActionButton_LeftClick(IUIButton button)
		{
			ref AffinityRefresher affinityRefresher = ref affinityRefreshers[currentAffinityRefresherIndex];
			affinityRefresher.LaunchAffinity(true);
		}
		/// <summary>
		/// Passes the toggle's new state, which cursor-based launches use to either open the cursor
		/// or go Back.
		/// </summary>
		private void AffinityActionToggle_Switch(IUIToggle toggle, bool state)
		{
			ref AffinityRefresher affinityRefresher = ref affinityRefreshers[currentAffinityRefresherIndex];
			affinityRefresher.LaunchAffinity(state);
		}

		/// <summary>
		/// The button can be clicked only when the caller allows it and the UI is not locked by end
		/// turn. FX plays only while the button can be clicked.
		/// </summary>
		private void ShowActionButton(bool isActionEnabled, ref UITexture affinityActionPictoTexture, AffinityActionType affinityActionType)
		{
			UITransform affinityActionButtonTransform = affinityActionButton.UITransform;
			affinityActionButtonTransform.VisibleSelf = true;
			isActionEnabled = isActionEnabled && !Presentation.PresentationUIController.IsUILockedByEndTurn;
			affinityActionButtonTransform.InteractiveSelf = isActionEnabled;
			FXUtils.StartOrStopFX(affinityActionButtonFxRenderer, isActionEnabled, ref this.isAffinityActionButtonFxPlaying);
			affinityActionButtonPicto.Texture = affinityActionPictoTexture;

			// The tags are replaced only when the stamp is loaded; otherwise the tutorial tags are
			// left as they are.
			ref UIStamp stamp = ref affinityActionButton.Stamp;
			if (stamp.IsLoaded)
			{
				// changing tag to change Tutorial Stamp    
				stamp.ClearTags();
				Stamp.AddTag(GetAffinityActionStaticString(affinityActionType));
			}
		}

		private void HideActionButton()
		{
			UITransform affinityActionButtonTransform = affinityActionButton.UITransform;
			affinityActionButtonTransform.VisibleSelf = false;
			FXUtils.StopFX(affinityActionButtonFxRenderer, ref this.isAffinityActionButtonFxPlaying);
		}

		/// <summary>
		/// Shares its enable rule with ShowActionButton, and also sets the toggle's visual state
		/// and pictogram.
		/// </summary>
		private void ShowActionToggle(bool isActionEnabled, bool toggleState, ref UITexture affinityActionPictoTexture, AffinityActionType affinityActionType)
		{
			UITransform affinityActionToggleTransform = affinityActionToggle.UITransform;
			affinityActionToggleTransform.VisibleSelf = true;
			isActionEnabled = isActionEnabled && !Presentation.PresentationUIController.IsUILockedByEndTurn;
			affinityActionToggleTransform.InteractiveSelf = isActionEnabled;
			FXUtils.StartOrStopFX(affinityActionToggleFxRenderer, isActionEnabled, ref this.isAffinityActionToggleFxPlaying);
			affinityActionToggle.State = toggleState;
			affinityActionTogglePicto.Texture = affinityActionPictoTexture;

			ref UIStamp stamp = ref affinityActionToggle.Stamp;
			if (stamp.IsLoaded)
			{
				// changing tag to change Tutorial Stamp
				stamp.ClearTags();
				Stamp.AddTag(GetAffinityActionStaticString(affinityActionType));
			}
		}

		private void HideActionToggle()
		{
			UITransform affinityActionToggleTransform = affinityActionToggle.UITransform;
			affinityActionToggleTransform.VisibleSelf = false;
			FXUtils.StopFX(affinityActionToggleFxRenderer, ref this.isAffinityActionToggleFxPlaying);
		}

		/// <summary>
		/// Resolves the orientation from the current empire's faction on every refresh. The entry
		/// is bound again even when the orientation has not changed, and it is unbound first only
		/// when the previous index is above zero.
		/// </summary>
		private void RefreshAffinity()
		{
			ref var empireInfo = ref GameUtils.GetCurrentEmpireInfo();
			var gameplayOrientation = GameUtils.GetGameplayOrientation(empireInfo.CurrentFactionDefinitionName);
			if (currentAffinityRefresherIndex > 0)
			{
				ref var otherRefresher = ref affinityRefreshers[currentAffinityRefresherIndex];
				otherRefresher.UnbindAffinity();
			}
			// For example, a faction whose orientation is Merchant selects the slot filled with
			// the Merchant delegates in PostLoad.
			currentAffinityRefresherIndex = (int)gameplayOrientation;
			ref var affinityRefresher = ref affinityRefreshers[currentAffinityRefresherIndex];
			affinityRefresher.BindAffinity();
			// The same entry is also passed by ref as the second argument, so the delegate can
			// read its titles, descriptions and textures.
			affinityRefresher.RefreshAffinity(ref empireInfo, ref affinityRefresher);
		}

		/// <summary>
		/// Fills the general affinity tooltip from the faction's first affinity definition and from
		/// the current empire's era star info for this orientation.
		/// </summary>
		private void RefreshAffinityTooltip(ref AffinityRefresher affinityRefresher, ref EmpireInfo localEmpireInfo)
		{
			FactionAffinityDefinition factionAffinityDefinition = GameUtils.GetFirstFactionAffinityDefinition(localEmpireInfo.CurrentFactionDefinitionName);
			GameplayOrientation gameplayOrientation = affinityRefresher.GameplayOrientation;
			EmpireInfo currentEmpireInfo = GameUtils.GetCurrentEmpireInfo();
			EraStarInfo eraStarInfo = default;
			// The return value is ignored, so when no era star info exists for the orientation the
			// tooltip gets the default value.
			currentEmpireInfo.TryGetEraStarInfo(gameplayOrientation, out eraStarInfo);
			// Puts the faction affinity definition name into the debug info shown with the
			// tooltip.
			tooltipTarget.DebugInfo = "FactionAffinityDefinition name: '" + factionAffinityDefinition.Name + "'";
			tooltipTarget.Description = affinityRefresher.OriginalTooltipAffinityDescription;
			tooltipTarget.EraStarInfo = eraStarInfo;
			tooltipTarget.GameplayOrientation = gameplayOrientation;
			tooltipTarget.SimulationEventEffects = factionAffinityDefinition.SimulationEventEffects;
			tooltipTarget.Title = affinityRefresher.OriginalTooltipAffinityTitle;
			tooltip.OnContentChanged();
		}

		/// <summary>
		/// Only marks the banner dirty, so the next Refresh rebuilds the banner after the GodMode
		/// toggle.
		/// </summary>
		private void GodMode_Toggled(bool toggled)
		{
			Dirtyfy();
		}

		#endregion

	}
}
