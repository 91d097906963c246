/*
 * Draws a map pin for a ransack in progress or finished: the remaining duration while it runs, and
 * reward amounts for the local empire's armies. Before the ransack finishes the rewards show the
 * estimated maximum, and after it finishes they show the amounts received. Reward items are
 * borrowed from the RansackPinsSubset pool, one slot per MilitaryRewardType, and returned on
 * Unbind. The main tooltip reads the current RansackInfo through a small provider object that each
 * refresh updates. Its stamp tags are rebuilt whenever the pin starts to show or hide.
 */
using System;
using Cyrotor.Graphics.StyleSheets;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Montage;
using Cyrotor.UI.MVC;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Timer;
using Cyrotor.UI.Transitions;
using Cyrotor.UI.Windows;
using UnityEngine;
using Cyrotor;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class RansackPin : Pin<RansackInfo>
	{
        /// <summary>
        /// The category picto's tooltip uses a fixed localized title and description. This object,
        /// and the provider below, are marked NonSerialized so Unity's serializer leaves these
        /// runtime objects alone.
        /// </summary>
        [System.NonSerialized]
        TitleAndDescription pinCategoryPictoTooltipTarget = new TitleAndDescription( "%RansackPinPictoTitle", "%RansackPinPictoDescription" );
        /// <summary>
        /// This provider object is passed to the main tooltip. RefreshData writes the current
        /// RansackInfo into it on every refresh.
        /// </summary>
        [System.NonSerialized]
        TooltipTarget pinCategoryPictotooltipTarget = new TooltipTarget();

        [SerializeField]

        private UIShowable durationShowable;

		[SerializeField]

		private UILabel durationLabel;

		[SerializeField]

		private UITransform ransackRewardGroup;

		[SerializeField]

		private UITransform ransackRewardItemsTable;

		[SerializeField]

		private UITooltip tooltip;

		[SerializeField]

		private UITransform pinLine;

		[SerializeField]

		private UITooltip pinCategoryPictoTooltip;

        private RansackPinsSubset ransackPinsSubset;

		private RansackPin_RewardItem[] rewardItems;

		public UITransform PinLine
		{
			get
			{
				return this.pinLine;
			}
		}

        /// <summary>
        /// The subset is stored before any refresh so reward items can be taken from it. The main
        /// tooltip is bound to the provider object, which is empty until the first RefreshData.
        /// </summary>
        public override void Bind(RansackInfo ransackInfo)
		{
            base.Bind( ransackInfo );
            this.ransackPinsSubset = WindowsUtils.GetWindow<PinsWindow>().GetPinsSubset<RansackPinsSubset>();
            this.tooltip.Bind( TooltipUtils.Ransack, this.pinCategoryPictotooltipTarget, this.pinCategoryPictotooltipTarget );
        }

		/// <summary>
		/// The tooltip is unbound first. Then every pooled reward item goes back to the subset
		/// before the subset reference is dropped.
		/// </summary>
		public override void Unbind()
		{
            this.tooltip.Unbind( true );

            for( int i = this.rewardItems.Length - 1; i >= 0; i-- )
			{
                if( this.rewardItems[ i ] != null )
				{
                    this.ransackPinsSubset.ReleaseRansackPinRewardItem( this.rewardItems[ i ] );
                    this.rewardItems[ i ] = null;
                }
			}

            this.ransackPinsSubset = null;
            base.Unbind();
        }

		/// <summary>
		/// Ransacks are matched by tile index, so each tile has at most one ransack pin.
		/// </summary>
		public override bool IsBoundTo(RansackInfo presentationInfo)
		{
            return PresentationInfo.TileIndex == presentationInfo.TileIndex;
        }

		protected override void Load()
		{
			// The picto tooltip is loaded before the base Load, so it can be bound once Load is
			// done.
			this.pinCategoryPictoTooltip.LoadIfNecessary();
			base.Load();

			this.rewardItems = new RansackPin_RewardItem[ Enum.GetNames( typeof( MilitaryRewardType ) ).Length - 1 ]; // -1 so as not to account for the 'invalid' reward

			// Update tooltip to target
			this.pinCategoryPictoTooltip.Bind(TooltipUtils.TitleAndDescription, this.pinCategoryPictoTooltipTarget, null);
		}

		protected override void Unload()
		{
			this.pinCategoryPictoTooltip.Unbind(true);
			this.rewardItems = null;

			base.Unload();
		}

		/// <summary>
		/// The stamp is rebuilt after RefreshNow, once the pin's visibility state has changed.
		/// </summary>
		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow( instant );

			this.RefreshNow();
			this.RefreshStamp();
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide( instant );

			for( int i = 0, count = this.rewardItems.Length; i < count; i++ )
			{
				this.rewardItems[ i ]?.Hide( instant );
			}

            // The state here is no longer Shown or Showed, so RefreshStamp only clears the stamp
            // tags.
            this.RefreshStamp();
        }

		protected override void Refresh()
		{
			base.Refresh();

			this.RefreshData();
			this.RefreshRewards();
		}

		/// <summary>
		/// Nothing is written until the pin is fully shown. The duration widget is hidden once the
		/// ransack has finished. The remaining time is rounded up before formatting, so 12.3 turns
		/// into 13.
		/// </summary>
		private void RefreshData()
		{
            if( this.Visibility != UIAbstractShowable.VisibilityState.Showed )
			{
				return;
			}

            bool finished = this.PresentationInfo.RansackFinished;

			this.durationShowable.UpdateVisibility( !finished );

            if(!finished)
            {
                this.durationLabel.Text = FormatUtils.FormatDuration( (int)FixedPoint.Ceiling( this.PresentationInfo.CurrentDurationRemaining ), true );
            }

            pinCategoryPictotooltipTarget.RansackInfo = this.PresentationInfo;
        }

		/// <summary>
		/// Each reward uses the received amount once the ransack has finished, and otherwise the
		/// estimate's maximum. The whole reward group is hidden when no reward was counted as
		/// visible.
		/// </summary>
		private void RefreshRewards()
        {
            int visibledrewards = 0;

            FixedPoint amount = this.PresentationInfo.RansackFinished ? this.PresentationInfo.FoodRewardReceived : this.PresentationInfo.FoodRewardEstimated.Maximum;
            this.RefreshSpecificReward(amount, MilitaryRewardType.Food, ref visibledrewards);
            amount = this.PresentationInfo.RansackFinished ? this.PresentationInfo.MoneyRewardReceived : this.PresentationInfo.MoneyRewardEstimated.Maximum;
            this.RefreshSpecificReward(amount, MilitaryRewardType.Gold, ref visibledrewards);
            amount = this.PresentationInfo.RansackFinished ? this.PresentationInfo.InfluenceRewardReceived : this.PresentationInfo.InfluenceRewardEstimated.Maximum;
            this.RefreshSpecificReward(amount, MilitaryRewardType.Favours, ref visibledrewards);
            amount = this.PresentationInfo.RansackFinished ? this.PresentationInfo.ScienceRewardReceived : this.PresentationInfo.ScienceRewardEstimated.Maximum;
            this.RefreshSpecificReward(amount, MilitaryRewardType.Science, ref visibledrewards);
            amount = this.PresentationInfo.RansackFinished ? this.PresentationInfo.FameRewardReceived : this.PresentationInfo.FameRewardEstimated.Maximum;
            this.RefreshSpecificReward(amount, MilitaryRewardType.Fame, ref visibledrewards);
            amount = this.PresentationInfo.RansackFinished ? this.PresentationInfo.PopulationRewardRecieved.Value : this.PresentationInfo.PopulationRewardEstimated.ResourceEstimation.Maximum;
            this.RefreshSpecificReward(amount, MilitaryRewardType.Population, ref visibledrewards);

            this.ransackRewardGroup.VisibleSelf = visibledrewards > 0;
        }

        /// <summary>
        /// A reward is shown only when the army belongs to the local empire and the amount is
        /// positive. Otherwise any item still held in that slot goes back to the pool. For example,
        /// a finished ransack that received 0 Fame releases the Fame item that showed the earlier
        /// estimate.
        /// </summary>
        private void RefreshSpecificReward( FixedPoint rewardAmount, MilitaryRewardType ransackRewardType, ref int numberOfVisibleRewards)
        {
            int arrayIndex = (int)ransackRewardType;

            if( this.PresentationInfo.ArmyEmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex && ( rewardAmount > FixedPoint.Zero ) )
            {
                UIMapper uiMapper = DataUtils.EnumUIMappers.GetEnumUIMapper( ransackRewardType );

                if( this.rewardItems[ arrayIndex ] != null )
                {
                    this.rewardItems[ arrayIndex ].Refresh( rewardAmount, uiMapper );
                }
                else
                {
                    RansackPin_RewardItem newRewardItem = this.ransackPinsSubset.GetOrCreateRansackPinRewardItem( ransackRewardItemsTable.UITransform );
                    this.rewardItems[ arrayIndex ] = newRewardItem;
                    this.rewardItems[ arrayIndex ].Bind( rewardAmount, uiMapper );
                }

                numberOfVisibleRewards++;
            }
            else if(this.rewardItems[arrayIndex] != null)
            {
                this.ransackPinsSubset.ReleaseRansackPinRewardItem( this.rewardItems[ arrayIndex ] );
                this.rewardItems[ arrayIndex ] = null;
            }
        }

        /// <summary>
        /// Nothing is done while the stamp is not loaded. Once it is loaded, the old tags are
        /// always cleared, and new tags from the ransack info are added only while the pin is shown
        /// or showing.
        /// </summary>
        private void RefreshStamp()
        {
            // Stamp argument
            if(tooltip.Stamp.IsLoaded)
            {
                tooltip.Stamp.ClearTags();

                if( this.Visibility != UIAbstractShowable.VisibilityState.Shown && this.Visibility != UIAbstractShowable.VisibilityState.Showed )
                {
                    return;
                }

                TutorialHelper.SetRansackInfoTags( ref PresentationInfoRef, ref tooltip.Stamp );
            }
        }

        private class TooltipTarget : IRansackInfoProvider
        {
            public RansackInfo RansackInfo
            {
                get;
                set;
            }
        }
    }
}
