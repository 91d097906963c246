/*
 * Draws a map pin for a territory trade node, matched to its data by centre tile index. It shows
 * the node type's picture, a road counter, and a tooltip that reads this pin's title, description
 * and trade-road indexes. Bind fills the picture and texts from the node type's UI mapper, and
 * Refresh updates the counter. Each of them notifies the tooltip afterwards.
 */
using Cyrotor;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using static Cyrotor.Mercury.UI.Helpers.GameUtils;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Text;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class TradeRoadDistrictNodePin : Pin<TerritoryTradeNodeInfo>, ITradeRoadsProvider, ITitleProvider, IDescriptionProvider
	{
		[SerializeField]
		private UIImage picto;

		[SerializeField]
		private UITransform tradeRoadsCounterTransform;

		[SerializeField]
		private UILabel tradeRoadsCounter;

		[SerializeField]
		private UITransform pinLine;

		[SerializeField]
		private UITooltip tradeRoadTooltip;

		private string title;

		private string description;

		public UITransform PinLine => pinLine;

		public int[] TradeRoadIndexes => PresentationInfoRef.TradeRoadIndexes;

		public int TradeRoadCount => PresentationInfoRef.NumberOfTradeRoads;

		public string Title => title;

		public string Description => description;

		/// <summary>
		/// Two infos count as the same node when their centre tiles match, whatever their other
		/// fields hold.
		/// </summary>
		public override bool IsBoundTo(TerritoryTradeNodeInfo presentationInfo)
		{
			return PresentationInfoRef.CenterTileIndex == presentationInfo.CenterTileIndex;
		}

		public override void PostLoad(PinsSubset_Old<TerritoryTradeNodeInfo> pinsSubset)
		{
			base.PostLoad(pinsSubset);
			// The tooltip is bound once per load with this pin as its provider, and PreUnload
			// destroys it.
			tradeRoadTooltip.Bind(TooltipUtils.TradeRoadNode, this);
		}

		public override void PreUnload()
		{
			tradeRoadTooltip.Unbind(destroy: true);
			base.PreUnload();
		}

		public override void Bind(TerritoryTradeNodeInfo presentationInfo)
		{
			base.Bind(presentationInfo);
			// With no mapper for the node type, the picture becomes UITexture.None and both title
			// and description become null. The description holds the mapper's Title, while the
			// title holds the associated district name.
			TradeRoadPathTypesUIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper<TradeRoadPathTypesUIMapper>(PresentationInfoRef.TradeRoadNodeType);
			picto.Texture = enumUIMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
			description = enumUIMapper?.Title;
			title = enumUIMapper?.TradeRoadAssociatedDistrictName;
			tradeRoadTooltip.OnContentChanged();
		}

		protected override void Refresh()
		{
			base.Refresh();
			int numberOfTradeRoads = PresentationInfoRef.NumberOfTradeRoads;
			// The counter shows only for two or more roads. For example, 3 roads shows "3", while
			// 0 or 1 hides it.
			if (numberOfTradeRoads <= 1)
			{
				tradeRoadsCounterTransform.VisibleSelf = false;
			}
			else
			{
				tradeRoadsCounterTransform.VisibleSelf = true;
				tradeRoadsCounter.Text = numberOfTradeRoads.ToString();
			}
			tradeRoadTooltip.OnContentChanged();
		}
	}
}
