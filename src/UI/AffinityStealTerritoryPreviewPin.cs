/*
 * Drives a map pin that previews a territory steal before it starts, matched by tile, whose label
 * shows the full turn count as a ratio of itself.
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
	public class AffinityStealTerritoryPreviewPin : Pin<StealTerritoryInfoPreview>
	{
		public UITransform PinLine
		{
			get
			{
				return this.pinLine;
			}
		}

		public override void Bind(StealTerritoryInfoPreview presentationInfo)
		{
			base.Bind(presentationInfo);
		}

		public override void Unbind()
		{
			base.Unbind();
		}

		public override bool IsBoundTo(StealTerritoryInfoPreview presentationInfo)
		{
			return base.PresentationInfoRef.TileIndex == presentationInfo.TileIndex;
		}

		protected override void Refresh()
		{
			base.Refresh();
			// Nothing has elapsed in a preview, so remaining equals the total: a Duration of 3
			// gives a ratio of 4 to 4, with the same plus one as the running steal pin.
			int turnCount = base.PresentationInfoRef.Duration + 1;
			this.turnCounterLabel.Text = Utils.FormatUtils.FormatDuration(Utils.FormatUtils.FormatRatio(turnCount, turnCount));
		}

		[SerializeField]
		private UITransform pinLine;

		[SerializeField]
		private UILabel turnCounterLabel;
	}
}
