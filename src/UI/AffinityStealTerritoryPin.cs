/*
 * Drives a map pin for a territory steal in progress, matched by tile, whose label counts down the
 * remaining turns out of the total each time it refreshes.
 */
using System;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;
using UnityEngine.Scripting;
using Utils = Cyrotor.Mercury.UI.Utils;

namespace Cyrotor.Mercury.UI
{
	[Serializable]
	public class AffinityStealTerritoryPin : Pin<ArmyStealTerritoryActionInfo>
	{
		public UITransform PinLine
		{
			get
			{
				return this.pinLine;
			}
		}

		public override void Bind(ArmyStealTerritoryActionInfo presentationInfo)
		{
			base.Bind(presentationInfo);
		}

		public override void Unbind()
		{
			base.Unbind();
		}

		public override bool IsBoundTo(ArmyStealTerritoryActionInfo presentationInfo)
		{
			// Matched by tile index alone.
			return base.PresentationInfoRef.TileIndex == presentationInfo.TileIndex;
		}

		protected override void Refresh()
		{
			base.Refresh();
			ref ArmyStealTerritoryActionInfo stealTerritoryInfo = ref base.PresentationInfoRef;
			// The total is NumberOfTurnsToStealTerritory plus one, and remaining is TurnAtStart
			// minus the current turn plus that total. With 3 turns, start turn 10 and current turn
			// 12, the total is 4 and remaining is 2, formatted as a ratio of 2 to 4.
			int totalTurnCount = stealTerritoryInfo.NumberOfTurnsToStealTerritory + 1;
			int currentTurn = Snapshots.GameSnapshot.PresentationData.CurrentTurn;
			int remainingTurnCount = stealTerritoryInfo.TurnAtStart - currentTurn + totalTurnCount;
			this.turnCounterLabel.Text = Utils.FormatUtils.FormatDuration(Utils.FormatUtils.FormatRatio(remainingTurnCount, totalTurnCount));
		}

		[SerializeField]
		private UITransform pinLine;

		[SerializeField]
		private UILabel turnCounterLabel;
	}
}
