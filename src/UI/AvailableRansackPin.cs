/*
 * Draws a map pin for a ransack that has not started yet, showing its initial duration and the
 * best reward it could give. Bind fetches the shared AvailableRansackPinsSubset from the
 * PinsWindow. Each refresh then borrows reward items from that subset's pool, one slot per
 * MilitaryRewardType, and Unbind hands them back. Style tags mark the pin Unavailable while the
 * army ransack cursor is active and the preview has failure flags.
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
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Transitions;
using Cyrotor.UI.Windows;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using Cyrotor;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class AvailableRansackPin : Pin<RansackInfoPreview>
	{
		[SerializeField]

		private UILabel durationLabel;

		[SerializeField]

		private UITransform ransackRewardItemsTable;

		[SerializeField]

		private UITransform pinLine;

		[SerializeField]

		private StyleAdditionalTagListeners additionalTagListeners;

		private RansackPin_RewardItem[] rewardItems;
        private AvailableRansackPinsSubset availableRansackPinsSubset;

        /// <summary>
        /// Returning true asks the pin base class to keep this pin drawn above other pins.
        /// </summary>
        public override bool AlwaysOnForeground
        {
            get
            {
                return true;
            }
        }

        public UITransform PinLine
		{
			get
			{
				return this.pinLine;
			}
		}

        /// <summary>
        /// The subset has to be fetched before any refresh, because RefreshSpecificReward and
        /// Unbind take pooled reward items from it and return them to it. The style tags are
        /// applied instantly so a freshly bound pin shows no fade.
        /// </summary>
        public override void Bind(RansackInfoPreview ransackInfoPreview)
		{
            base.Bind( ransackInfoPreview );
            this.availableRansackPinsSubset = WindowsUtils.GetWindow<PinsWindow>().GetPinsSubset<AvailableRansackPinsSubset>();
            this.UpdateStyleTags( true );
        }

		/// <summary>
		/// Every pooled reward item goes back to the subset and its slot is cleared, so the pin can
		/// be bound to another tile with an empty array. The subset reference is dropped only after
		/// all items are released.
		/// </summary>
		public override void Unbind()
		{
            for( int i = this.rewardItems.Length - 1; i >= 0; i-- )
			{
                if( this.rewardItems[ i ] != null )
				{
                    this.availableRansackPinsSubset.ReleaseRansackPinRewardItem( this.rewardItems[ i ] );
                    this.rewardItems[ i ] = null;
                }
			}

            this.availableRansackPinsSubset = null;
            base.Unbind();
        }

		/// <summary>
		/// Two previews count as the same pin when they share a tile index, so each tile has at
		/// most one available-ransack pin.
		/// </summary>
		public override bool IsBoundTo(RansackInfoPreview presentationInfo)
		{
            return PresentationInfo.TileIndex == presentationInfo.TileIndex;
        }

		protected override void Load()
		{
            base.Load();

            // Each slot is indexed by the reward type cast to int, so every reward type owns
            // exactly one slot.
            this.rewardItems = new RansackPin_RewardItem[ Enum.GetNames( typeof( MilitaryRewardType ) ).Length - 1 ]; // -1 so as not to account for the 'invalid' reward

            this.additionalTagListeners.Reload();
        }

		protected override void Unload()
		{
            this.rewardItems = null;

            this.additionalTagListeners.Unload();
            base.Unload();
        }

		/// <summary>
		/// Unity calls OnValidate in the editor even on components that were never loaded.
		/// Reloading the tag listeners only after Load keeps it from touching unloaded state.
		/// </summary>
		protected override void OnValidate()
		{
			base.OnValidate();

            if( !this.Loaded )
			{
				return;
			}

			this.additionalTagListeners.Reload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow( instant );

			this.RefreshNow();
		}

		/// <summary>
		/// The pooled reward items follow the pin's own hide transition, using the same instant
		/// flag. Empty slots are skipped.
		/// </summary>
		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide( instant );

			for( int i = 0, count = this.rewardItems.Length; i < count; i++ )
			{
				this.rewardItems[ i ]?.Hide( instant );
			}
		}

		protected override void Refresh()
		{
			base.Refresh();

            this.RefreshData();
            this.RefreshRewards();

			this.UpdateStyleTags();
		}

		/// <summary>
		/// The label is only written once the pin is fully shown. The duration comes from the
		/// preview's InitialDuration.
		/// </summary>
		private void RefreshData()
		{
            if( this.Visibility != UIAbstractShowable.VisibilityState.Showed )
			{
				return;
			}

            this.durationLabel.Text = FormatUtils.FormatDuration( this.PresentationInfo.InitialDuration, true );
		}

        /// <summary>
        /// Each reward type is checked against the preview's maximum estimate. A positive maximum
        /// gives the type a visible item, while zero or less releases its item.
        /// </summary>
        private void RefreshRewards()
        {
            int visibledrewards = 0;

            this.RefreshSpecificReward( PresentationInfo.FoodRewards.Maximum, MilitaryRewardType.Food, ref visibledrewards);
            this.RefreshSpecificReward( PresentationInfo.MoneyRewards.Maximum, MilitaryRewardType.Gold, ref visibledrewards );
            this.RefreshSpecificReward( PresentationInfo.ScienceRewards.Maximum, MilitaryRewardType.Science, ref visibledrewards );
            this.RefreshSpecificReward( PresentationInfo.FameRewards.Maximum, MilitaryRewardType.Fame, ref visibledrewards );
            this.RefreshSpecificReward( PresentationInfo.InfluenceRewards.Maximum, MilitaryRewardType.Favours, ref visibledrewards );
            this.RefreshSpecificReward( PresentationInfo.PopulationReward.ResourceEstimation.Maximum, MilitaryRewardType.Population, ref visibledrewards );
        }

        /// <summary>
        /// When the amount is positive, an existing item is refreshed in place, or a new one is
        /// taken from the pool, parented under the rewards table and bound. When the amount is not
        /// positive, an item left over from an earlier refresh goes back to the pool. For example,
        /// Gold with a maximum of 0 after earlier being 5 releases the Gold slot's item and sets
        /// that slot to null.
        /// </summary>
        private void RefreshSpecificReward( FixedPoint maximumQuantity, MilitaryRewardType ransackRewardType, ref int numberOfVisibleRewards )
        {
            int arrayIndex = (int)ransackRewardType;

            if( maximumQuantity > FixedPoint.Zero )
            {
                UIMapper uiMapper = DataUtils.EnumUIMappers.GetEnumUIMapper( ransackRewardType );

                if( this.rewardItems[ arrayIndex ] != null )
                {
                    this.rewardItems[ arrayIndex ].Refresh( maximumQuantity, uiMapper );
                }
                else
                {
                    RansackPin_RewardItem newRewardItem = this.availableRansackPinsSubset.GetOrCreateRansackPinRewardItem( ransackRewardItemsTable.UITransform );
                    this.rewardItems[ arrayIndex ] = newRewardItem;
                    this.rewardItems[ arrayIndex ].Bind( maximumQuantity, uiMapper );
                }

                numberOfVisibleRewards++;
            }
            else if( this.rewardItems[ arrayIndex ] != null )
            {
                this.availableRansackPinsSubset.ReleaseRansackPinRewardItem( this.rewardItems[ arrayIndex ] );
                this.rewardItems[ arrayIndex ] = null;
            }
        }

        /// <summary>
        /// The tags are cleared first, so the Unavailable tag disappears as soon as the preview has
        /// no failure flags or the cursor is no longer an ArmyRansackCursor.
        /// </summary>
        private void UpdateStyleTags( bool instant = false)
        {
            this.additionalTagListeners.ClearTags();

            if( this.PresentationInfo.FailureFlags != ArmyActionFailureFlags.None && Presentation.Presentation.PresentationCursorController.CurrentCursor is ArmyRansackCursor )
            {
                this.additionalTagListeners.AddTag( StyleAdditionalTagsIdentifiers.Unavailable );
            }
            this.additionalTagListeners.ApplyTags( instant );
        }
	}
}
