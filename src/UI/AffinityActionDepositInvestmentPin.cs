/*
 * Drives a map pin that previews what an affinity deposit investment would earn; pins are told
 * apart by the tile they sit on. Bind reads the investment outcome type and shows one of two
 * layouts. One is the major empire brick with the local empire's earnings, plus a second empire's
 * earnings for Invest. The other is the minor empire brick with the patronage gain and a gauge of
 * the patronage stock before and after that gain, read from the minor patronage and local-to-minor
 * relation snapshots.
 */
using System;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;
using UnityEngine.Scripting;
using Utils = Cyrotor.Mercury.UI.Utils;

namespace Cyrotor.Mercury.UI
{
	[Serializable]
	public class AffinityActionDepositInvestmentPin : Pin<ResourceDepositInvestmentInfo>
	{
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

		public override void Bind(ResourceDepositInvestmentInfo presentationInfo)
		{
			base.Bind(presentationInfo);
			// Invest shows the local and the other empire, each with the same merchant money gain;
			// Free shows only the local empire; the two minor empire types switch to the patronage
			// layout.
			if (presentationInfo.InvestmentType == ResourceDepositInvestmentOutcomeType.Invest)
			{
				this.majorEmpireBrickTransform.VisibleSelf = true;
				this.minorEmpireBrickTransform.VisibleSelf = false;
				this.otherEmpireBrickTransform.VisibleSelf = true;
				this.BindLocalEmpire(ref presentationInfo);
				this.BindOtherEmpire(ref presentationInfo);
				return;
			}
			if (presentationInfo.InvestmentType == ResourceDepositInvestmentOutcomeType.Free)
			{
				this.majorEmpireBrickTransform.VisibleSelf = true;
				this.minorEmpireBrickTransform.VisibleSelf = false;
				this.otherEmpireBrickTransform.VisibleSelf = false;
				this.BindLocalEmpire(ref presentationInfo);
				return;
			}
			if (presentationInfo.InvestmentType == ResourceDepositInvestmentOutcomeType.InvestMinorEmpire || presentationInfo.InvestmentType == ResourceDepositInvestmentOutcomeType.StealMinorEmpire)
			{
				this.majorEmpireBrickTransform.VisibleSelf = false;
				this.minorEmpireBrickTransform.VisibleSelf = true;
				this.BindMinorEmpire(ref presentationInfo);
			}
		}

		/// <summary>
		/// Pins are matched by tile, so two infos on the same tile count as the same pin.
		/// </summary>
		public override bool IsBoundTo(ResourceDepositInvestmentInfo presentationInfo)
		{
			return base.PresentationInfoRef.TileIndex == presentationInfo.TileIndex;
		}

		/// <summary>
		/// Shared by all three empire slots: the standard army flag icon, tinted with the empire's
		/// background colour.
		/// </summary>
		private static void BindEmpire(int empireIndex, UIImage targetPicto)
		{
			targetPicto.Texture = Utils.GameUtils.GetEmpireIcon(empireIndex, ArmyFlags.Standard, false);
			targetPicto.Color = Utils.GameUtils.GetEmpireColor(empireIndex, EmpireColor.Background, false);
		}

		private void BindLocalEmpire(ref ResourceDepositInvestmentInfo presentationInfo)
		{
			AffinityActionDepositInvestmentPin.BindEmpire(Utils.GameUtils.GetCurrentEmpireInfo().EmpireIndex, this.localEmpirePicto);
			// The local and other empire labels both show MoneyGainByMerchant.
			this.localEmpireEarningsLabel.Text = Utils.FormatUtils.FormatMoneyCost(presentationInfo.MoneyGainByMerchant, true);
		}

		private void BindMinorEmpire(ref ResourceDepositInvestmentInfo presentationInfo)
		{
			this.minorEmpireInfluenceEarningsLabel.Text = Utils.FormatUtils.FormatAmount(presentationInfo.PatronageGain, true, Rounding.Round, false, 0, false);
			AffinityActionDepositInvestmentPin.BindEmpire(presentationInfo.OtherEmpireIndex, this.minorEmpirePicto);
			MinorPatronageSnapshot.Data presentationData = Snapshots.MinorPatronageSnapshot.PresentationData;
			// The gauge maximum comes from the patronage definition and falls back to 100 when no
			// definition is found.
			FixedPoint maximumPatronGauge = Utils.GameUtils.GetDefinition<PatronageDefinition>(presentationData.PatronageDefinition)?.MaximumPatronGauge ?? (FixedPoint)100;
			FixedPoint patronageStock = Snapshots.LocalToMinorRelationSnapshot.PresentationData.GetRelationWith(presentationInfo.OtherEmpireIndex).PatronageStock;
			FixedPoint stockAfterGain = patronageStock + presentationInfo.PatronageGain;
			// The bar gradient takes the minor empire's colours.
			Utils.GameUtils.FillEmpireGradient(presentationInfo.OtherEmpireIndex, this.influenceEarningsLinearGauge.MainBarGradient, false);
			// Both gauge values are fractions of the maximum: a stock of 30 and a gain of 20 with
			// a maximum of 100 give a main value of 0.3 and a next value of 0.5. Nothing clamps
			// them here, so a gain past the maximum yields a next value above 1.
			this.influenceEarningsLinearGauge.MainValue = (float)(patronageStock / maximumPatronGauge);
			this.influenceEarningsLinearGauge.HasNextValue = true;
			this.influenceEarningsLinearGauge.NextValue = (float)(stockAfterGain / maximumPatronGauge);
		}

		private void BindOtherEmpire(ref ResourceDepositInvestmentInfo presentationInfo)
		{
			AffinityActionDepositInvestmentPin.BindEmpire(presentationInfo.OtherEmpireIndex, this.otherEmpirePicto);
			this.otherEmpireEarningsLabel.Text = Utils.FormatUtils.FormatMoneyCost(presentationInfo.MoneyGainByMerchant, true);
		}

		[SerializeField]
		private UITransform pinLine;

		[SerializeField]
		[Header("Major empire")]
		private UITransform majorEmpireBrickTransform;

		[SerializeField]
		private UIImage localEmpirePicto;

		[SerializeField]
		private UILabel localEmpireEarningsLabel;

		[SerializeField]
		private UIImage otherEmpirePicto;

		[SerializeField]
		private UILabel otherEmpireEarningsLabel;

		[SerializeField]
		private UITransform otherEmpireBrickTransform;

		[SerializeField]
		[Header("Minor empire")]
		private UITransform minorEmpireBrickTransform;

		[SerializeField]
		private UIImage minorEmpirePicto;

		[SerializeField]
		private UILabel minorEmpireInfluenceEarningsLabel;

		[SerializeField]
		private LinearGauge influenceEarningsLinearGauge;
	}
}
