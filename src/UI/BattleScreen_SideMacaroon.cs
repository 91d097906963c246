/*
 * Displays one side of a battle (attacker or defender): the leader empire's gradient, the side's
 * main icon, its role title and an optional countdown. Bind fills it from either a live
 * PresentationBattle or a BattleAftermathInfo. Both overloads store the leader empire index first,
 * because SetGradient and the live background check read it. Unbind returns it to the unbound
 * state. Highlight works through the same style tag listeners that Load reloads and Unload
 * releases.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class BattleScreen_SideMacaroon : UIComponent
	{
		/// <summary>
		/// -1 marks an unbound macaroon; since IsBoundTo only compares indices, IsBoundTo(-1) is
		/// true while unbound.
		/// </summary>
		public int LeaderEmpireIndex { get; private set; } = -1;


		[SerializeField]
		private UILabel roleLabel;

		[SerializeField]
		private UIAbstractImage macaroonBackground;

		[SerializeField]
		private UIAbstractImage pictoBackground;

		[SerializeField]
		private UIImage picto;

		[SerializeField]
		private BattleScreen_Timer timer;

		[SerializeField]
		private StyleAdditionalTagListeners styleAdditionalTagListeners;


		/// <summary>
		/// The leader index must be assigned before Refresh, because RefreshMacaroonBackground
		/// compares it with the empire currently playing.
		/// </summary>
		public void Bind(PresentationBattle presentationBattle, BattleGroupRoleType battleRole)
		{
			LeaderEmpireIndex = presentationBattle.GetRoleLeaderEmpireIndex(battleRole);

			SetGradient(LeaderEmpireIndex);
			picto.Texture = presentationBattle.GetRoleMainIcon(battleRole);
			Refresh(presentationBattle, battleRole);
		}

		/// <summary>
		/// Aftermath data carries no live battle state, so the matching Refresh only sets the plain
		/// role title and leaves the background as it is.
		/// </summary>
		public void Bind(ref BattleAftermathInfo aftermathInfo, BattleGroupRoleType battleRole)
		{
			LeaderEmpireIndex = GameUtils.MilitaryForce.GetRoleLeaderEmpireIndex(ref aftermathInfo, battleRole);

			SetGradient(LeaderEmpireIndex);
			picto.Texture = GameUtils.MilitaryForce.GetRoleMainIcon(ref aftermathInfo, battleRole);
			Refresh(ref aftermathInfo, battleRole);
		}

		public void Unbind()
		{
			LeaderEmpireIndex = -1;
			picto.Texture = UITexture.White;
			timer?.Clear();
		}

		public bool IsBoundTo(int empireIndex)
		{
			return LeaderEmpireIndex == empireIndex;
		}

		public void Highlight(bool highlight, bool instant = false)
		{
			// Clearing first makes Highlight(false) drop a previous Highlighted tag; ApplyTags
			// then uses instant to choose whether the change is animated.
			styleAdditionalTagListeners.ClearTags(false, false);
			if (highlight)
			{
				styleAdditionalTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Highlighted, false, false);
			}
			styleAdditionalTagListeners.ApplyTags(instant);
		}

		public void Refresh(PresentationBattle presentationBattle, BattleGroupRoleType battleRole)
		{
			int siegeInfoIndex = presentationBattle.SiegeInfoIndex;
			// A negative SiegeInfoIndex means the battle has no siege entry; Counterattack is then
			// used as the "no siege" value, so RefreshRoleLabel falls back to the generic role
			// title.
			SiegeStates siegeState = (siegeInfoIndex >= 0) ? Snapshots.GameSnapshot.PresentationData.SiegeInfo[siegeInfoIndex].SiegeState : SiegeStates.Counterattack;
			
			RefreshRoleLabel(battleRole, siegeState);
			RefreshMacaroonBackground(presentationBattle);
		}

		public void Refresh(ref BattleAftermathInfo aftermathInfo, BattleGroupRoleType battleRole)
		{
			RefreshRoleLabel(battleRole);
		}

		public void RefreshTimer(ref Stopwatch stopwatch, int maximumDuration, bool instant = false)
		{
			timer.Refresh(ref stopwatch, maximumDuration, instant);
		}

		protected override void Load()
		{
			base.Load();
			styleAdditionalTagListeners.Reload();
		}

		protected override void Unload()
		{
			styleAdditionalTagListeners.Unload();
			base.Unload();
		}

		private void RefreshRoleLabel(BattleGroupRoleType battleRole, SiegeStates siegeState = SiegeStates.Counterattack)
		{
			// Siege-specific titles exist only for Attacker and Defender; any other role leaves
			// the label text unchanged. When no mapper is found, error text naming both the state
			// and the role is shown instead.
			if (siegeState != SiegeStates.Counterattack)
			{
				SiegeStateUIMapper siegeStateUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper<SiegeStateUIMapper>(siegeState);
				if (siegeStateUIMapper != null)
				{
					switch (battleRole)
					{
					case BattleGroupRoleType.Attacker: roleLabel.Text = siegeStateUIMapper.AttackerRoleTitle; break;
					case BattleGroupRoleType.Defender: roleLabel.Text = siegeStateUIMapper.DefenderRoleTitle; break;
					}
				}
				else
				{
					roleLabel.Text = TextUtils.ErrorText($"{siegeState} ({battleRole})");
				}
			}
			else
			{
				var battleRoleTypeMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(battleRole);
				roleLabel.Text = battleRoleTypeMapper?.Title ?? TextUtils.ErrorText(battleRole.ToString());
			}
		}

		private void RefreshMacaroonBackground(PresentationBattle presentationBattle)
		{
			// During a contender round, only the side whose leader empire is the one currently
			// playing shows its background; in every other state both sides show it.
			if (presentationBattle.CurrentBattleState == PresentationBattleStatus.ContenderRound)
			{
				macaroonBackground.UITransform.VisibleSelf = presentationBattle.CurrentPlayingEmpireIndex == LeaderEmpireIndex;
			}
			else
			{
				macaroonBackground.UITransform.VisibleSelf = true;
			}
		}

		private void SetGradient(int leaderEmpireIndex)
		{
			// Both backgrounds get the same empire gradient, so picto and macaroon always match
			// the leader's colours.
			GameUtils.FillEmpireGradient(leaderEmpireIndex, pictoBackground.Gradient, false);
			GameUtils.FillEmpireGradient(leaderEmpireIndex, macaroonBackground.Gradient, false);
		}
	}
}
