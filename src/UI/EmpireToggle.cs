/*
 * Draws an empire's toggle: background and border in the empire color, its icon and banner
 * ornament, a faction-choice effect, and help-layer tags on the toggle's stamp. PostLoad sets
 * whether the toggle is interactive and whether it stands for the other empire in a diplomatic
 * screen. That flag can also be set through IsOtherEmpireInDiplomaticScreen and is reset by
 * PreUnload. Refresh reads the empire from the game snapshot by index on each call.
 */
using Cyrotor;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.UIFx;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

#pragma warning disable CS0649

namespace Cyrotor.Mercury.UI
{
	public class EmpireToggle : UIComponent
	{
		public UIToggle Toggle
		{
			get
			{
				return this.toggle;
			}
		}

		public MercuryTooltip Tooltip
		{
			get
			{
				return this.toggleTooltip;
			}
		}

		/// <summary>
		/// Write-only; the value is read only when Refresh builds the stamp tags.
		/// </summary>
		public bool IsOtherEmpireInDiplomaticScreen
		{
			set
			{
				this.belongsToOtherEmpireInDiplomaticScreen = value;
			}
		}

		public void PostLoad(bool isInteractive, bool belongsToOtherEmpireInDiplomaticScreen)
		{
			this.belongsToOtherEmpireInDiplomaticScreen = belongsToOtherEmpireInDiplomaticScreen;
			this.UITransform.InteractiveSelf = isInteractive;
		}

		public void PreUnload()
		{
			this.belongsToOtherEmpireInDiplomaticScreen = false;
		}

		public void Refresh(int empireIndex)
		{
			Color empireColor = Utils.GameUtils.GetEmpireColor(empireIndex, this.toggleColor, false);
			this.toggleBackground.Color = empireColor;
			this.toggleBorderMixer.DynamicColor = empireColor;
			this.togglePicto.Texture = Utils.GameUtils.GetEmpireIcon(empireIndex, ArmyFlags.None, false);
			this.toggleBannerOrnament.Texture = Utils.GameUtils.GetEmpireBannerOrnament(empireIndex);
			this.RefreshFxs(empireIndex);
			this.RefreshStampsTags(empireIndex);
			this.lastEmpireIndex = empireIndex;
		}

		protected override void Load()
		{
			this.toggle.LoadIfNecessary();
			this.Tooltip.LoadIfNecessary();
			base.Load();
		}

		private void RefreshFxs(int empireIndex)
		{
			// Toggles without an effect renderer skip the faction-choice check.
			if (this.factionChoiceAvailableFx == null)
			{
				return;
			}
			byte localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex];
			bool hasUnlockedFactions = empireInfo.NextUnlockedFactionsCount > 0;
			bool hasUnconfirmedFaction = !StaticString.IsNullOrEmpty(empireInfo.NextFactionName) && !empireInfo.IsNextFactionConfirmed;
			// The effect plays only on the local empire's toggle, and only while that empire has
			// unlocked factions or has a next faction named but not confirmed. For example, a
			// confirmed next faction with no unlocked factions stops it.
			bool shouldPlayFx = (int)localEmpireIndex == empireIndex && (hasUnlockedFactions || hasUnconfirmedFaction);
			FXUtils.StartOrStopFX(this.factionChoiceAvailableFx, shouldPlayFx, ref this.isPlayingFactionChoiceAvailableFX);
		}

		private void RefreshStampsTags(int empireIndex)
		{
			// The delegate captures empireIndex so that the tagger uses the index passed to
			// Refresh.
			StampUtils.RefreshTagsIfLoaded(ref this.toggle.Stamp, delegate(ref UIStamp stamp)
			{
				this.EmpireToggle_Tagger(ref stamp, empireIndex);
			});
		}

		private void EmpireToggle_Tagger(ref UIStamp stamp, int empireIndex)
		{
			ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex];
			// Exactly one of ZeroTag or NotZeroTag is added, depending on whether the influence
			// stock is exactly zero.
			stamp.AddTag((empireInfo.InfluenceStock == FixedPoint.Zero) ? HelpLayerTags.ZeroTag : HelpLayerTags.NotZeroTag);
			if (this.belongsToOtherEmpireInDiplomaticScreen)
			{
				stamp.AddTag(HelpLayerTags.TheirEmpireBannerTag);
			}
		}

		[SerializeField]
		private UIToggle toggle;

		[SerializeField]
		private MercuryTooltip toggleTooltip;

		[SerializeField]
		private UIAbstractImage toggleBackground;

		[SerializeField]
		private DynamicColorMixerComponent toggleBorderMixer;

		[SerializeField]
		private UIImage togglePicto;

		[SerializeField]
		private UIImage toggleBannerOrnament;

		[SerializeField]
		private EmpireColor toggleColor = EmpireColor.Primary;

		[SerializeField]
		private UIFxRenderer factionChoiceAvailableFx;

		private bool isPlayingFactionChoiceAvailableFX;

		private bool belongsToOtherEmpireInDiplomaticScreen;

		/// <summary>
		/// Stays at -1 until the first Refresh sets it.
		/// </summary>
		private int lastEmpireIndex = -1;
	}
}
