/*
 * Shows pins for trade-road district nodes taken from the trade node snapshot, through the older
 * pin subset base. A snapshot change or a local empire change marks the subset dirty, and Refresh
 * passes the node array to the base. PinMustBeShown filters nodes and culls those off screen, and
 * RefreshPinPosition places each pin offset from its node's anchor tile.
 */
using System.Collections;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	[System.Serializable]
	public class TradeRoadDistrictNodePinsSubset : PinsSubset_Old<TerritoryTradeNodeInfo>
	{
		/// <summary>
		/// Both factors are divided by the pin's lossy scale, so their screen-space effect shrinks
		/// as scale grows; with a scale of 3 the line height is 4500 / 3 = 1500.
		/// </summary>
		[SerializeField]
		private float pinLineHeightFactor = 4500f;

		[SerializeField]
		private float offsetFactor = 1500f;

		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			Snapshots.TradeNodeSnapshot.PresentationDataChanged += Dirtyfy;
		}

		public override void OnPresentationShuttingDown()
		{
			Snapshots.TradeNodeSnapshot.PresentationDataChanged -= Dirtyfy;
			base.OnPresentationShuttingDown();
		}

		public override void OnLocalEmpireChange(int localEmpireIndex)
		{
			base.OnLocalEmpireChange(localEmpireIndex);
			Dirtyfy();
		}

		public override bool IsReadyForActivation()
		{
			return Snapshots.TradeNodeSnapshot.HasBeenRefreshedSinceStarted;
		}

		protected override void Refresh()
		{
			SetPresentationInfo(Snapshots.TradeNodeSnapshot.PresentationData.TradeNodes, int.MaxValue);
		}

		protected override bool PinMustBeShown(TerritoryTradeNodeInfo info, int index)
		{
			// Nodes with no trade roads, or flagged as discardable for the local empire, get no
			// pin.
			if (info.NumberOfTradeRoads <= 0)
			{
				return false;
			}
			if ((info.Flags & TradeRoadNodeInfoFlags.IsDiscardableForLocalEmpire) != TradeRoadNodeInfoFlags.Null)
			{
				return false;
			}
			Vector2 bottomLeftScreenPosition = Vector2.zero;
			Vector3 position = Vector3.zero;
			float lossyScale = 0f;
			// Air nodes anchor on their airport tile and others on their center tile;
			// RefreshPinPosition must make the same choice so culling and placement agree.
			PositioningUtils.ComputePinPositionData((info.TradeRoadNodeType == TradeRoadPathTypes.Air) ? info.AirportTileIndex : info.CenterTileIndex, CameraGraphicService.Camera, ref position, ref lossyScale, ref bottomLeftScreenPosition);
			Vector2 screenSizeWithMargins = defaultPinWidthAndHeightWithoutLine;
			// The culling box is grown by the scaled line height so a pin whose line is still on
			// screen is not culled.
			screenSizeWithMargins.y += pinLineHeightFactor / lossyScale;
			return PositioningUtils.IsPinInsideScreen(bottomLeftScreenPosition, screenSizeWithMargins);
		}

		protected override void RefreshPinPosition(Pin<TerritoryTradeNodeInfo> pin, int index)
		{
			// Unity's overloaded equality makes this also skip destroyed pin objects.
			if (!(pin == null))
			{
				TradeRoadDistrictNodePin tradeRoadDistrictNodePin = (TradeRoadDistrictNodePin)pin;
				Vector2 bottomLeftScreenPosition = Vector2.zero;
				Vector3 position = Vector3.zero;
				float lossyScale = 0f;
				ref TerritoryTradeNodeInfo tradeNodeInfo = ref tradeRoadDistrictNodePin.PresentationInfoRef;
				PositioningUtils.ComputePinPositionData((tradeNodeInfo.TradeRoadNodeType == TradeRoadPathTypes.Air) ? tradeNodeInfo.AirportTileIndex : tradeNodeInfo.CenterTileIndex, CameraGraphicService.Camera, ref position, ref lossyScale, ref bottomLeftScreenPosition);
				// The pin shifts right by the scaled offset and down by the scaled line height; at
				// lossy scale 2 that is +750 on x and −2250 on y.
				bottomLeftScreenPosition.x += offsetFactor / lossyScale;
				bottomLeftScreenPosition.y -= pinLineHeightFactor / lossyScale;
				tradeRoadDistrictNodePin.UITransform.Position2D = bottomLeftScreenPosition;
			}
		}

		protected override int ComputeRowIndex(TerritoryTradeNodeInfo info, int index)
		{
			// The row always comes from the center tile, even for air nodes placed at the airport
			// tile.
			WorldPosition worldPosition = new WorldPosition(info.CenterTileIndex);
			return worldPosition.Row;
		}
	}
}
