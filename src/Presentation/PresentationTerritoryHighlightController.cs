/*
 * Drives territory label visibility from diplomacy screens. Callers flip per-territory visibility
 * flags, each real change is queued, and the next update pushes the queued entries to the shared
 * territory label component, which animates them. Startup registers the controller on the static
 * Presentation hub and waits frame by frame until the label component has published its instance.
 * It then builds one highlighting entry and one label for each territory that has tiles. The
 * visibility setters index the entry array by territory index, so they depend on that setup having
 * run.
 */
using Cyrotor.Graphics.Rendering;
using Cyrotor.Mercury.Terrain;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cyrotor.Mercury.Interop;
using static Cyrotor.Mercury.UI.Utils;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Data.Simulation;
using System;
using Cyrotor.Hexagon;
using System.Runtime.CompilerServices;


namespace Cyrotor.Mercury.Presentation
{
	public class PresentationTerritoryHighlightController : PresentationController
	{
		/// <summary>
		/// Changes recorded since the last update. OnUpdate replays them to the label component and
		/// then empties the list.
		/// </summary>
		public ListOfStruct<TerritoryHighlightingInfo> DifferenceInTerritoryHighlightingInfo = new ListOfStruct<TerritoryHighlightingInfo>();

		/// <summary>
		/// Static scratch buffer shared by every instance and reused for each territory during
		/// label setup. Only its first TilesCount tiles belong to the territory being set up.
		/// </summary>
		private static TerritoryPlacementInfo territoryPlacementCache;


		/// <summary>
		/// One entry per territory in the game snapshot, indexed by territory index, holding the
		/// visibility last requested.
		/// </summary>
		private TerritoryHighlightingInfo[] territoryHighlightingInfos; 

		[NonSerialized]
		private PresentationTerritoryLabels territoryLabelsRenderer;

		public override System.Collections.IEnumerator DoStart()
		{
			OnPresentationControllerStarting();

			Presentation.PresentationTerritoryHighlightController = this;

			// The label component assigns Instance in its Load, which can happen after this
			// coroutine starts. So this checks once per frame and logs while it waits.
			while (territoryLabelsRenderer == null)
			{
				territoryLabelsRenderer = PresentationTerritoryLabels.Instance;
				Diagnostics.Log($"{GetType()} is waiting for {typeof(PresentationTerritoryLabels)}.");
				yield return null;
			}
			InitTerritoryLabels();

			OnPresentationControllerStarted();
		}

		public override System.Collections.IEnumerator DoShutdown()
		{
			Presentation.PresentationTerritoryHighlightController = null;

			OnPresentationControllerShutdown();

			yield break;
		}

		public void ClearAllTerritoryVisibility()
		{
			// Every territory goes through SetTerritoryVisibility, so only the ones currently
			// visible produce a queued change.
			for (int i = territoryHighlightingInfos.Length, k = 0; k < i; k++)
			{
				SetTerritoryVisibility(k, isVisible: false);
			}
		}

		public void SetAllTerritorySurrenderItemVisibility(bool value)
		{
			ref readonly SurrenderProposition surrenderProposition = ref Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.SurrenderProposition;
			// Only surrender territories with no failure flags are changed; flagged ones keep
			// their current visibility.
			for (int i = surrenderProposition.SurrenderTerritories.Length, k = 0; k < i; k++)
			{
				if (surrenderProposition.SurrenderTerritories[k].FailureFlags == SurrenderTerritoryFailureFlags.None)
				{
					SetTerritoryVisibility(k, value);
				}
			}
		}
		/// <summary>
		/// Shows or hides the territories tied to grievances and demands in both directions between the
		/// local empire and the other empire. Entries with a negative PoolAllocationIndex are
		/// skipped, and demands count only when they gain a city.
		/// </summary>
		public void SetAllTerritoryInGrievanceVisibility(bool visible)
		{
			ref DiplomaticRelationDetailInfo relationDetails = ref Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails;
			ref readonly LocalEmpireInfo localEmpireInfo = ref Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo;
			// Keeps grievances the local empire holds against the other empire. The grievance's
			// tile is mapped to its territory through the local empire's tile table.
			for (int i = relationDetails.LocalGrievanceInfo.Length, k = 0; k < i; k++)
			{
				ref DiplomaticGrievanceInfo localGrievance = ref relationDetails.LocalGrievanceInfo.Data[k];
				if (localGrievance.PoolAllocationIndex >= 0 && localGrievance.OtherEmpireIndex == relationDetails.OtherEmpireIndex)
				{
					int territoryIndex = localEmpireInfo.TileInfo[localGrievance.TileIndex].TerritoryIndex;
					Presentation.PresentationTerritoryHighlightController.SetTerritoryVisibility(territoryIndex, isVisible: visible);
				}
			}
			// Demands count only when what they gain is a city. The city's GUID is resolved to a
			// territory index through the game snapshot.
			for (int i = relationDetails.LocalDemandInfo.Length, j = 0; j < i; j++)
			{
				ref DiplomaticDemandInfo localDemand = ref relationDetails.LocalDemandInfo.Data[j];
				if (localDemand.PoolAllocationIndex >= 0 && localDemand.DemandGainType == DemandGainType.City)
				{
					int territoryIndex = Snapshots.GameSnapshot.PresentationData.GetTerritoryIndexFor(localDemand.DemandGain.GainGuid);
					Presentation.PresentationTerritoryHighlightController.SetTerritoryVisibility(territoryIndex, isVisible: visible);
				}
			}
			// The other empire's grievances are kept only when aimed at the local empire, and use
			// the same tile-to-territory mapping.
			for (int i = relationDetails.OtherGrievanceInfo.Length, k = 0; k < i; k++)
			{
				ref DiplomaticGrievanceInfo otherGrievance = ref relationDetails.OtherGrievanceInfo.Data[k];
				if (otherGrievance.PoolAllocationIndex >= 0 && otherGrievance.OtherEmpireIndex == relationDetails.LocalEmpireIndex)
				{
					int territoryIndex = localEmpireInfo.TileInfo[otherGrievance.TileIndex].TerritoryIndex;
					Presentation.PresentationTerritoryHighlightController.SetTerritoryVisibility(territoryIndex, isVisible: visible);
				}
			}
			for (int j = relationDetails.OtherDemandInfo.Length, j2 = 0; j2 < j; j2++)
			{
				ref DiplomaticDemandInfo otherDemand = ref relationDetails.OtherDemandInfo.Data[j2];
				if (otherDemand.PoolAllocationIndex >= 0 && otherDemand.DemandGainType == DemandGainType.City)
				{
					int territoryIndex = Snapshots.GameSnapshot.PresentationData.GetTerritoryIndexFor(otherDemand.DemandGain.GainGuid);
					Presentation.PresentationTerritoryHighlightController.SetTerritoryVisibility(territoryIndex, isVisible: visible);
				}
			}
		}

		public void SetTerritoryVisibility(int territoryIndex, bool isVisible)
		{
			ref TerritoryHighlightingInfo territoryHighlightingInfo = ref territoryHighlightingInfos[territoryIndex];
			// A call that sets the value the entry already has records nothing. For example,
			// hiding an already hidden territory adds no entry and causes no label update.
			if (territoryHighlightingInfo.IsVisible != isVisible)
			{
				territoryHighlightingInfo.IsVisible = isVisible;
				DifferenceInTerritoryHighlightingInfo.Add(ref territoryHighlightingInfo);
			}
		}

		internal override void OnUpdate()
		{
			base.OnUpdate();
			var diffCount = DifferenceInTerritoryHighlightingInfo.Length;
			if (diffCount > 0)
			{
				for (int diffIndex = 0; diffIndex < diffCount; diffIndex++)
				{
					// Each queued entry passes that territory's requested visibility to its label
					// animation at the current time.
					territoryLabelsRenderer.UpdateLabel(ref DifferenceInTerritoryHighlightingInfo.Data[diffIndex]);
				}
			}
			// The list is emptied every frame, even when nothing was queued, so each change is
			// delivered once.
			DifferenceInTerritoryHighlightingInfo.Clear();
		}

		private void InitTerritoryLabels()
		{
			var gameInfo = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData;
			var territoryInfoCount = gameInfo.TerritoryInfo.Length;
			// Sized to the territory count before the loop. A territory skipped below keeps a
			// default entry and gets no label.
			territoryHighlightingInfos = new TerritoryHighlightingInfo[territoryInfoCount];
			territoryLabelsRenderer.InitializeLabelsSizeIFN(territoryInfoCount);
			var worldTileCount = Presentation.WorldMapProvider.MapWidth * Presentation.WorldMapProvider.MapHeight;

			for (int territoryIndex = 0; territoryIndex < territoryInfoCount; territoryIndex++)
			{
				ref readonly var territoryInfo = ref gameInfo.TerritoryInfo.Data[territoryIndex];
				int tileCount = territoryInfo.TileIndexes?.Length ?? 0;
				if (tileCount == 0)
				{
					continue;
				}

				if (territoryPlacementCache.Tiles == null)
					territoryPlacementCache.Tiles = new OffsetCoords[tileCount];
				else if (territoryPlacementCache.Tiles.Length < tileCount)
				{
					// The buffer grows to twice the needed size, capped at the map's tile count,
					// so later territories rarely force another resize. For example, a 10-slot
					// buffer meeting a 12-tile territory on a 40 by 40 map becomes 24 slots.
					var newSize = Math.Min(tileCount * 2, worldTileCount);
					Array.Resize(ref territoryPlacementCache.Tiles, newSize);
				}

				for (int i = 0; i < tileCount; i++)
				{
					// Tile indexes are turned into hex offset coordinates, which the label uses
					// for its placement.
					territoryPlacementCache.Tiles[i] = WorldPosition.GetHexagonOffsetFromTileIndex(territoryInfo.TileIndexes[i]);
				}
				territoryHighlightingInfos[territoryIndex] = new TerritoryHighlightingInfo
				{
					TerritoryIndex = territoryIndex,
					IsVisible = false
				};
				territoryPlacementCache.TilesCount = tileCount;
				territoryPlacementCache.Name = GameUtils.GetTerritoryName(territoryIndex, 0); 
				territoryLabelsRenderer.InitializeLabel(territoryIndex, ref territoryPlacementCache, WorldLabelRenderer.MaterialType.DebugTerritoryAxis);
				// Applies the initial hidden state to the new label at once, instead of waiting
				// for a queued change.
				territoryLabelsRenderer.UpdateLabel(ref territoryHighlightingInfos[territoryIndex]);
			}
		}

	}
}
