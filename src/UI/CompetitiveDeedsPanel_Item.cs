/*
 * Displays one competitive deed entry in the panel's list: its title, description, picture, fame
 * reward, winner badges and won or lost state. Bind fixes which deed and element the widget stands
 * for and fills the static text. Refresh updates the state that can change and records whether the
 * local empire won, which StartFx uses later. The owning panel compares the exposed identity
 * properties when it reuses items, and Unbind clears them before the item goes back to the pool.
 */
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	using Cyrotor.Mercury.Interop;
	using Cyrotor.Mercury.Presentation;
	using Cyrotor.Mercury.Sandbox;
	using Cyrotor.Mercury.Simulation;
	using Cyrotor.UI;
	using Cyrotor.UI.Animations.Scene;
	using Cyrotor.UI.Interactables;
	using Cyrotor.UI.Renderers;
	using UnityEngine;
	using UnityEngine.Assertions;
	using Cyrotor.Mercury.UI.UIFx;

	public class CompetitiveDeedsPanel_Item : UIComponent
	{
		#region Public properties

		public StaticString CompetitiveDeedDefinitionName
		{
			get
			{
				return this.competitiveDeedDefinitionName;
			}
		}

		public int CompetitiveDeedElementIndex
		{
			get
			{
				return this.competitiveDeedElementIndex;
			}
		}

		public StaticString CompetitiveDeedElementName
		{
			get
			{
				return this.competitiveDeedElementName;
			}
		}

		public bool IsSpecified
		{
			get
			{
				// Derived from the bound identity: a grouped entry is bound with index -1 and an
				// empty name, so it reports false.
				return this.competitiveDeedElementIndex >= 0 || !StaticString.IsNullOrEmpty(this.competitiveDeedElementName);
			}
		}

		#endregion

		#region Private fields

		[SerializeField]
		private UILabel title = null;

		[SerializeField]
		private UILabel description = null;

		[SerializeField]
		private UIImage picto = null;

		[SerializeField]
		private UILabel rewardValue = null;

		[SerializeField]
		private UITransform wonPictoGroup = null;

		[SerializeField]
		private UITransform lostPictoGroup = null;

		[SerializeField]
		private RoundBackgroundWidget emptyEmpireItem = null;

		[SerializeField]
		private UITransform winnerEmpireItemsGroup = null;

		[SerializeField]
		private RoundBackgroundWidget winnerEmpireItemSample = null;

		[SerializeField]
		private UIFxRenderer deedFxRenderer = null;

		[SerializeField]
		private UITransform deedFxTransform = null;

		private UIAnimatorComponent showHideAnimatorComponent = null;

		private StaticString competitiveDeedDefinitionName = StaticString.Empty;

		/// <summary>
		/// Element index of the bound entry, or -1 when unbound or grouped.
		/// </summary>
		int competitiveDeedElementIndex = -1;

		private StaticString competitiveDeedElementName = StaticString.Empty;

		private RoundBackgroundWidget[] allWinnerEmpireItems;

		[SerializeField]
		private StyleAdditionalTagListeners styleTagsListeners;

		private bool isDeedFxPlaying;

		private bool isWonByLocal;

        #endregion

        #region Public methods

		public void Bind(ref CompetitiveDeedInfo deedInfo, bool specified)
		{
			competitiveDeedDefinitionName = deedInfo.CompetitiveDeedDefinitionName;
			// For grouped entries the element is blanked, which is what makes IsSpecified false
			// and keeps the panel from matching it to a single element.
			competitiveDeedElementIndex = specified ? deedInfo.ElementIndex : -1;
			competitiveDeedElementName = specified ? deedInfo.ElementName : StaticString.Empty;

			title.Text = GameUtils.CompetitiveDeeds.LocalizeTitle(ref deedInfo, specified);
			description.Text = GameUtils.CompetitiveDeeds.LocalizeDescription(ref deedInfo, specified);
			picto.Texture = Utils.DataUtils.GetImage(deedInfo.CompetitiveDeedDefinitionName, Helpers.DataUtils.ImageSize.Picto);

			UITransform.VisibleSelf = true;
		}

		public void Refresh(ref CompetitiveDeedInfo deedInfo, bool specified)
		{
			// The reward is shown after the current empire's fame bonus is applied to the deed's
			// base reward.
			rewardValue.Text = GameUtils.GetCurrentEmpireInfo().ComputeFameRewardWithBonus(deedInfo.FameReward).Format();

			RefreshWinners(ref deedInfo, specified);

			int localEmpireIndex = GameUtils.GetCurrentEmpireInfo().EmpireIndex;
			// A grouped entry never counts as won and always counts as winnable, so it shows
			// neither picto nor style tag.
			bool wonByLocal = specified && deedInfo.IsWonBy(localEmpireIndex);
			bool canBeWonByLocal = specified == false || deedInfo.CanBeWonBy(localEmpireIndex);

			wonPictoGroup.VisibleSelf = wonByLocal;
			// The lost picto appears only when the deed is neither won by the local empire nor
			// still winnable by it.
			lostPictoGroup.VisibleSelf = wonByLocal == false && canBeWonByLocal == false;

			styleTagsListeners.ClearTags(false, false);
			// Tags are set only for a settled outcome: Winning if won, Loosing if it can no longer
			// be won. Clearing them first makes sure a reused item drops tags from its previous
			// deed.
			if (canBeWonByLocal == false)
			{
				styleTagsListeners.AddTag(wonByLocal ? StyleAdditionalTagsIdentifiers.Winning : StyleAdditionalTagsIdentifiers.Loosing, true, false);
			}
			styleTagsListeners.ApplyTags(false);

			// Stored so StartFx, which the panel calls when showing finishes, can decide whether
			// to play the effect.
			isWonByLocal = wonByLocal;
		}

		public void StartFx()
		{
			deedFxTransform.VisibleSelf = true;
			// Shows the effect transform, but plays the effect only when the local empire won the
			// deed.
			FXUtils.StartOrStopFX(deedFxRenderer, isWonByLocal, ref isDeedFxPlaying);
		}

		public void HideFx()
		{
			FXUtils.StartOrStopFX(deedFxRenderer, false, ref isDeedFxPlaying);
			deedFxTransform.VisibleSelf = false;
		}

		public void Unbind()
		{
			UITransform.VisibleSelf = false;
			// The identity is reset so this pooled item no longer matches any deed when the panel
			// searches its list.
			competitiveDeedDefinitionName = StaticString.Empty;
			competitiveDeedElementIndex = -1;
			competitiveDeedElementName = StaticString.Empty;
			FXUtils.StopFX(deedFxRenderer, ref isDeedFxPlaying);
		}

		#endregion

		#region Protected methods

		protected override void Load()
		{
			base.Load();
			styleTagsListeners.Reload();
		}

		protected override void Unload()
		{
			styleTagsListeners.Unload();
			base.Unload();
		}

		#endregion

		#region Private methods

		private void RefreshWinners(ref CompetitiveDeedInfo deedInfo, bool specified)
		{
			// The empty slot stays visible while the current empire can still win this deed.
			emptyEmpireItem.UITransform.VisibleSelf = deedInfo.CanBeWonBy(GameUtils.GetCurrentEmpireInfo().EmpireIndex);

			// Winner widgets are collected from the group once and cached; the cache is refreshed
			// only when more children are reserved.
			allWinnerEmpireItems = allWinnerEmpireItems ?? winnerEmpireItemsGroup.GetComponentsInChildren<RoundBackgroundWidget>();
			int numberOfWinnerItems = allWinnerEmpireItems?.Length ?? 0;

			int index = 0;
			if (specified)
			{
				// When there are more winners than widgets, children are reserved from the sample
				// up to the winner count. For example, with 3 widgets and 5 winners the group is
				// grown to 5 and all 5 are filled.
				if (numberOfWinnerItems < deedInfo.NumberOfWinningMajorEmpires)
				{
					winnerEmpireItemsGroup.ReserveChildren(deedInfo.NumberOfWinningMajorEmpires, winnerEmpireItemSample.transform, "Item");
					allWinnerEmpireItems = winnerEmpireItemsGroup.GetComponentsInChildren<RoundBackgroundWidget>();
					numberOfWinnerItems = deedInfo.NumberOfWinningMajorEmpires;
				}

				for (; index < deedInfo.NumberOfWinningMajorEmpires; ++index)
				{
					var winningMajorEmpireIndex = deedInfo.WinningMajorEmpireIndices[index];

					/// Only display the winner if this is your empire or if it's known by our current empire. Else get "Unknown empire" picto instead.
					bool isLocalEmpire = GameUtils.GetCurrentEmpireInfo().EmpireIndex == winningMajorEmpireIndex;
					bool isEmpireKnownByLocalEmpire = GameUtils.IsMajorEmpireKnownByLocalEmpire(winningMajorEmpireIndex);

					RoundBackgroundWidget winnerEmpireItem = allWinnerEmpireItems[index];
					// Winners that are neither the local empire nor known to it get the empty
					// slot's colour, the unknown-faction picto and an empty tooltip.
					winnerEmpireItem.BackgroundColor = isLocalEmpire || isEmpireKnownByLocalEmpire ? GameUtils.GetEmpireColor(winningMajorEmpireIndex, EmpireColor.PrimaryColor, false) : emptyEmpireItem.BackgroundColor;
					UIImage icon = winnerEmpireItem.GetComponentInChildren<UIImage>();
					if (icon != null)
					{
						icon.Texture = isLocalEmpire || isEmpireKnownByLocalEmpire ? GameUtils.GetEmpireIcon(winningMajorEmpireIndex, ArmyFlags.None, false) : Utils.DataUtils.GetImage(GameUtils.FactionUnknown, Helpers.DataUtils.ImageSize.Picto);
					}

					UITooltip tooltip = winnerEmpireItem.GetComponent<UITooltip>();
					if (tooltip != null)
					{
						// The tooltip shows the empire name only for the local or known winners.
						tooltip.Message = isLocalEmpire || isEmpireKnownByLocalEmpire ? GameUtils.GetEmpireName(winningMajorEmpireIndex, EmpireColor.PrimaryColorText, false, false) : string.Empty;
					}

					winnerEmpireItem.UITransform.VisibleSelf = true;
				}
			}

			// Hides every widget past the last winner shown. For grouped entries index stays 0, so
			// every winner widget is hidden.
			for (; index < numberOfWinnerItems; ++index)
			{
				allWinnerEmpireItems[index].UITransform.VisibleSelf = false;
			}
		}

		#endregion
	}
}
