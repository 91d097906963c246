/*
 * Fills the header of the battle aftermath screen: the battle title, both side emblems, a gauge
 * and label comparing remaining combat strength, the battle's length in turns, and a win, loss or
 * draw effect on each side. Which group appears on the left or right comes from the MilitaryForce
 * side-role helpers, and every part finds its group through GetGroup with those roles. Bind stores
 * the screen and binds the sides. Refresh then redraws the title, sides, results, turns and
 * effects in that order from the current BattleAftermathInfo, and Unbind stops both effects.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.UIFx;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;
using Utils = Cyrotor.Mercury.UI.Utils;
using H = Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
	public partial class BattleAftermathScreen_BattleStatus : UIComponent
	{
		#region Fields

		[SerializeField] private UILabel titleLabel;

		[Header("Sides")]
		[SerializeField] private BattleScreen_SideMacaroon leftSide;
		[SerializeField] private BattleScreen_SideMacaroon rightSide;

		[Header("Strengths")]
		[SerializeField] private BattleScreen_StrengthGauge strengthGauge;
		[SerializeField] private UILabel strengthLabel;

		[Header("Turns & Rounds")]
		[SerializeField] private UILabel turnsLabel;

		[Header("FXs")]
		[SerializeField, DatatableElementReference(typeof(UIFxDefinition))] private DatatableElementReference sideWinFxDefinitionReference;
		[SerializeField, DatatableElementReference(typeof(UIFxDefinition))] private DatatableElementReference sideLostFxDefinitionReference;
		[SerializeField, DatatableElementReference(typeof(UIFxDefinition))] private DatatableElementReference drawFxDefinitionReference;
		[SerializeField] private UIFxRenderer leftSideFX;
		[SerializeField] private UIFxRenderer rightSideFX;
		/// <summary>
		/// Track whether each side effect is running; StartOrStopFX reads and updates them by
		/// reference.
		/// </summary>
		private bool isPlayingLeftSideFX;
		private bool isPlayingRightSideFX;

		private IBattleAftermathScreen battleAftermathScreen;

		#endregion

		#region Methods

		public void Bind(IBattleAftermathScreen battleAftermathScreen, ref BattleAftermathInfo aftermathInfo)
		{
			this.battleAftermathScreen = battleAftermathScreen;

			BattleGroupRoleType leftSideRole = Utils.GameUtils.MilitaryForce.GetLeftSideRole(ref aftermathInfo);
			BattleGroupRoleType rightSideRole = Utils.GameUtils.MilitaryForce.GetRightSideRole(ref aftermathInfo);

			this.leftSide.Bind(ref aftermathInfo, leftSideRole);
			this.rightSide.Bind(ref aftermathInfo, rightSideRole);
		}

		public void Unbind()
		{
			this.battleAftermathScreen = null;
			this.leftSide.Unbind();
			this.rightSide.Unbind();

			// Both effects are stopped on Unbind, so neither keeps playing once the panel is
			// unbound.
			H.FXUtils.StartOrStopFX(this.leftSideFX, false, ref isPlayingLeftSideFX);
			H.FXUtils.StartOrStopFX(this.rightSideFX, false, ref isPlayingRightSideFX);
		}

		public void Refresh(ref BattleAftermathInfo aftermathInfo)
		{
			this.RefreshTitle(ref aftermathInfo);
			this.RefreshSides(ref aftermathInfo);
			this.RefreshResults(ref aftermathInfo);
			this.RefreshTurns(ref aftermathInfo);
			this.RefreshFX(ref aftermathInfo);
		}

		private void RefreshTitle(ref BattleAftermathInfo aftermathInfo)
		{
			// The title takes the defender's territory and settlement, whether the battle was a
			// siege, and whether any animal fought on either side.
			this.titleLabel.Text = Utils.GameUtils.MilitaryForce.GetLocalizedBattleName(
				aftermathInfo.DefenderTerritoryIndex,
				aftermathInfo.TerritorySettlementIndex,
				aftermathInfo.WasSiege,
				Utils.GameUtils.MilitaryForce.AnyAnimal(ref aftermathInfo.Attacker) || Utils.GameUtils.MilitaryForce.AnyAnimal(ref aftermathInfo.Defender));
		}

		private void RefreshSides(ref BattleAftermathInfo aftermathInfo)
		{
			this.leftSide.Refresh(ref aftermathInfo, Utils.GameUtils.MilitaryForce.GetLeftSideRole(ref aftermathInfo));
			this.rightSide.Refresh(ref aftermathInfo, Utils.GameUtils.MilitaryForce.GetRightSideRole(ref aftermathInfo));
		}

		/// <summary>
		/// The gauge compares the strengths that each side kept after the battle; the label writes
		/// them, left first.
		/// </summary>
		private void RefreshResults(ref BattleAftermathInfo aftermathInfo)
		{
			ref BattleGroupAftermathInfo leftGroup = ref this.GetGroup(ref aftermathInfo, Utils.GameUtils.MilitaryForce.GetLeftSideRole(ref aftermathInfo));
			ref BattleGroupAftermathInfo rightGroup = ref this.GetGroup(ref aftermathInfo, Utils.GameUtils.MilitaryForce.GetRightSideRole(ref aftermathInfo));
			this.strengthGauge.Refresh(leftGroup.LeaderEmpireIndex, leftGroup.CombatStrengthAfterBattle, rightGroup.LeaderEmpireIndex, rightGroup.CombatStrengthAfterBattle);
			this.strengthLabel.Text = Utils.TextUtils.Localize("%BattleAftermathStatusPanelStrengthFormat", Utils.FormatUtils.FormatAmount(leftGroup.CombatStrengthAfterBattle), Utils.FormatUtils.FormatAmount(rightGroup.CombatStrengthAfterBattle), false);
		}

		/// <summary>
		/// Each side plays the effect of its result: won, lost, or draw when neither won.
		/// </summary>
		private void RefreshFX(ref BattleAftermathInfo aftermathInfo)
		{
			ref BattleGroupAftermathInfo leftGroup = ref this.GetGroup(ref aftermathInfo, Utils.GameUtils.MilitaryForce.GetLeftSideRole(ref aftermathInfo));
			ref BattleGroupAftermathInfo rightGroup = ref this.GetGroup(ref aftermathInfo, Utils.GameUtils.MilitaryForce.GetRightSideRole(ref aftermathInfo));
			// For example, left Victory and right Defeat is not a draw, so the left side plays the
			// win effect and the right side the lost one. If neither result is Victory or Success,
			// both sides play the draw effect.
			bool isDraw = !BattleAftermathScreen_BattleStatus.IsWin(leftGroup.BattleResult) && !BattleAftermathScreen_BattleStatus.IsWin(rightGroup.BattleResult);
			this.PlaySideFX(this.leftSideFX, leftGroup.BattleResult, isDraw, ref this.isPlayingLeftSideFX);
			this.PlaySideFX(this.rightSideFX, rightGroup.BattleResult, isDraw, ref this.isPlayingRightSideFX);
		}

		private void PlaySideFX(UIFxRenderer sideFX, BattleResult battleResult, bool isDraw, ref bool isPlaying)
		{
			if (sideFX == null)
			{
				return;
			}
			// The effect is stopped before its definition is swapped and then started again, so
			// each refresh restarts it with the current result.
			H.FXUtils.StartOrStopFX(sideFX, false, ref isPlaying);
			if (isDraw)
			{
				sideFX.SetUIFxDefinitionReference(ref this.drawFxDefinitionReference);
			}
			else if (BattleAftermathScreen_BattleStatus.IsWin(battleResult))
			{
				sideFX.SetUIFxDefinitionReference(ref this.sideWinFxDefinitionReference);
			}
			else
			{
				sideFX.SetUIFxDefinitionReference(ref this.sideLostFxDefinitionReference);
			}
			H.FXUtils.StartOrStopFX(sideFX, true, ref isPlaying);
		}

		private ref BattleGroupAftermathInfo GetGroup(ref BattleAftermathInfo aftermathInfo, BattleGroupRoleType role)
		{
			// Any role other than Defender maps to the attacker group.
			if (role == BattleGroupRoleType.Defender)
			{
				return ref aftermathInfo.Defender;
			}
			return ref aftermathInfo.Attacker;
		}

		private static bool IsWin(BattleResult battleResult)
		{
			return battleResult == BattleResult.Victory || battleResult == BattleResult.Success;
		}

		private void RefreshTurns(ref BattleAftermathInfo aftermathInfo)
		{
			// Without a battle GUID, the turns label keeps its previous text.
			if (aftermathInfo.BattleGUID == SimulationEntityGUID.Zero)
			{
				return;
			}

			// Rounds are counted in turns of three, rounding up. For example, 1 to 3 rounds give
			// turnIndex 0 and one turn, and 4 rounds give 1 and two turns. 6 rounds give 2, which
			// drops to 1, so also two turns. 0 rounds drop turnIndex to -1, which gives zero
			// turns.
			int turnIndex = aftermathInfo.NumberOfRounds / 3;
			if (aftermathInfo.NumberOfRounds % 3 == 0)
			{
				turnIndex--;
			}
			string duration = Utils.FormatUtils.FormatDuration(turnIndex + 1);

			// Zero or fewer rounds is shown as an instant battle; both texts receive the duration
			// and the round count.
			if (aftermathInfo.NumberOfRounds <= 0)
			{
				this.turnsLabel.Text = Utils.TextUtils.Localize("%BattleAftermathStatusPanelInstantBattleTitle", duration, (float)aftermathInfo.NumberOfRounds);
			}
			else
			{
				this.turnsLabel.Text = Utils.TextUtils.Localize("%BattleAftermathStatusPanelBattleDurationTitle", duration, (float)aftermathInfo.NumberOfRounds);
			}
		}

		#endregion
	}
}
