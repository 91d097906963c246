/*
 * Shows one ransack reward as a formatted amount followed by the reward's symbol. Each time it
 * starts to show, it reports the DisplayRansackReward completion action to the tutorial
 * controller.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using UnityEngine;
using Cyrotor;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class RansackPin_RewardItem : UIShowable
	{
        [SerializeField]

        UILabel rewardLabel;

        UIMapper rewardUIMapper;

		/// <summary>
		/// The mapper is stored before the label is written, because the label takes its symbol
		/// from the stored mapper.
		/// </summary>
		public void Bind(FixedPoint rewardValue, UIMapper rewardUIMapper)
		{
            this.rewardUIMapper = rewardUIMapper;
            RefreshRewardValueLabel(rewardValue);
        }

		public void Unbind()
        {
            this.rewardUIMapper = null;
            this.rewardLabel.Text = String.Empty;
        }

		/// <summary>
		/// A different mapper means the item now stands for another reward type, so it is bound
		/// again. Otherwise only the amount text changes.
		/// </summary>
		public void Refresh(FixedPoint rewardValue, UIMapper rewardUIMapper)
		{
			if( rewardUIMapper != this.rewardUIMapper )
			{
				this.Bind( rewardValue, rewardUIMapper );
				return;
			}

			this.RefreshRewardValueLabel( rewardValue );
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow( instant );

            Presentation.Presentation.PresentationTutorialController.OnCompletionActionCallback( TutorialCompletionActionType.DisplayRansackReward, SimulationEntityGUID.Zero );
        }

        private void RefreshRewardValueLabel(FixedPoint value)
		{
            string rewardValueString = FormatUtils.FormatAmount( value, postfix: true, icon: false );
            // A missing mapper puts a "Missing UIMapper" error text where the symbol would go.
            string rewardIconReference = this.rewardUIMapper?.Symbol ?? TextUtils.ErrorText("Missing UIMapper");
            this.rewardLabel.Text =  rewardValueString + " " + rewardIconReference;
        }
    }
}
