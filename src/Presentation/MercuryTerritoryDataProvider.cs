/*
 * Copies territory and empire data from the game snapshot's presentation data into the base
 * provider's buffers, and adds highlight state on top. Load sets the territory count, then syncs
 * empire colors before territories. Later syncs run when the frontiers controller sees a new
 * territory frame or changes a highlight field. Each sync sits between BeginUpdate and EndUpdate.
 * The three highlight fields are written from outside and only take effect on the next
 * SynchronizeTerritoriesData call.
 */
using System;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
namespace Cyrotor.Mercury.Presentation
{
	public class MercuryTerritoryDataProvider : TerritoryDataProvider
	{
		public override int TerritoryCount => territoryCount;

		public override PresentationEmpireInfo[] PresentationEmpireInfos => presentationEmpireInfos;

		[NonSerialized]
		public SimulationEntityGUID HighlightedRegionSettlementGUID = SimulationEntityGUID.Zero;

		/// <summary>
		/// Settlement whose territory is previewed as joining the highlighted region; Zero means
		/// none.
		/// </summary>
		[NonSerialized]
		public SimulationEntityGUID HighlightedAttachedSettlementGUID = SimulationEntityGUID.Zero;

		/// <summary>
		/// -1 means no single territory is forced into the local empire's color.
		/// </summary>
		[NonSerialized]
		public short HighlightedTerritoryIndex = -1;

		/// <summary>
		/// Frame of the last synchronized territory data, which callers compare to skip redundant
		/// syncs.
		/// </summary>
		[NonSerialized]
		public int TerritoryFrame = -1;

		/// <summary>
		/// Stays -1 while unloaded, so the first sync after Unload always differs from the real
		/// count and resizes the buffers.
		/// </summary>
		[NonSerialized]
		private int territoryCount = -1;

		[NonSerialized]
		private PresentationEmpireInfo[] presentationEmpireInfos;

		public override void SynchronizeTerritoriesData()
		{
			GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
			TerritoryFrame = presentationData.TerritoryInfo.Frame;
			TerritoryInfo[] territoryInfos = presentationData.TerritoryInfo.Data;
			// A null territory array counts as zero territories, so the loop below does nothing.
			int count = ((territoryInfos != null) ? territoryInfos.Length : 0);
			if (territoryCount != count)
			{
				territoryCount = count;
				CreateOrResizeBuffers();
			}
			BeginUpdate();
			short attachedTerritoryIndex = -1;
			short highlightedRegionIndex = -1;
			for (short territoryIndex = 0; territoryIndex < TerritoryCount; territoryIndex++)
			{
				TerritoryInfo territoryInfo = territoryInfos[territoryIndex];
				if (territoryInfo.Claimed)
				{
					byte empireIndex = territoryInfo.EmpireIndex;
					if (territoryInfo.IsOwnedByCity)
					{
						ref SettlementInfo settlementInfo = ref presentationData.SettlementInfo.Data[territoryInfo.SettlementIndex];
						// A captured city's territories keep the color of the empire that
						// originally owned the city.
						if (settlementInfo.IsCaptured)
						{
							empireIndex = (byte)settlementInfo.OriginalEmpireIndex;
						}
					}
					SetTerritoryAsClaimed(territoryIndex, empireIndex);
					if (territoryInfo.IsOwnedByCity)
					{
						AttachTerritoryToRegion(territoryIndex, (short)territoryInfo.SettlementIndex);
					}
					else
					{
						DetachTerritoryFromRegion(territoryIndex);
					}
				}
				else
				{
					SetTerritoryAsNeutral(territoryIndex);
					DetachTerritoryFromRegion(territoryIndex);
				}
				// The Zero check keeps an empty highlight from matching territories whose
				// SettlementGUID is also Zero.
				bool isRegionHighlighted = HighlightedRegionSettlementGUID != SimulationEntityGUID.Zero && territoryInfo.SettlementGUID == HighlightedRegionSettlementGUID;
				if (isRegionHighlighted)
				{
					highlightedRegionIndex = (short)territoryInfo.SettlementIndex;
				}
				bool isAttachedHighlighted = HighlightedAttachedSettlementGUID != SimulationEntityGUID.Zero && territoryInfo.SettlementGUID == HighlightedAttachedSettlementGUID;
				if (isAttachedHighlighted)
				{
					// If several territories match, the last one in index order is kept.
					attachedTerritoryIndex = territoryIndex;
				}
				bool highlighted = isRegionHighlighted || isAttachedHighlighted;
				SetTerritoryHighlighted(territoryIndex, highlighted);
			}
			// Applied after the loop so the preview attachment overrides the region that territory
			// was given above.
			if (highlightedRegionIndex >= 0 && attachedTerritoryIndex >= 0)
			{
				AttachTerritoryToRegion(attachedTerritoryIndex, highlightedRegionIndex);
			}
			// Done last so the forced claim and highlight override whatever the loop set for that
			// index.
			if (HighlightedTerritoryIndex >= 0)
			{
				byte localEmpireIndex = presentationData.LocalEmpireInfo.EmpireIndex;
				SetTerritoryAsClaimed(HighlightedTerritoryIndex, localEmpireIndex);
				SetTerritoryHighlighted(HighlightedTerritoryIndex, highlighted: true);
			}
			EndUpdate();
		}

		public void SynchronizeEmpireData()
		{
			BeginUpdate();
			EmpireInfo[] empireInfo = Snapshots.GameSnapshot.PresentationData.EmpireInfo;
			int empireCount = empireInfo.Length;
			// The array is reallocated only when the empire count changes; otherwise entries are
			// overwritten in place.
			if ((presentationEmpireInfos != null ? presentationEmpireInfos.Length : 0) != empireCount)
			{
				presentationEmpireInfos = new PresentationEmpireInfo[empireCount];
			}
			for (int i = 0; i < empireCount; i++)
			{
				presentationEmpireInfos[i].PrimaryColor = empireInfo[i].PrimaryColor;
				presentationEmpireInfos[i].SecondaryColor = empireInfo[i].SecondaryColor;
				presentationEmpireInfos[i].TertiaryColor = empireInfo[i].TertiaryColor;
			}
			EndUpdate();
		}

		protected override bool ResolveDependencies()
		{
			// Not ready until a snapshot exists with at least one territory and one empire.
			if (Snapshots.GameSnapshot == null || Snapshots.GameSnapshot.PresentationData == null || Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Length == 0 || Snapshots.GameSnapshot.PresentationData.EmpireInfo.Length == 0)
			{
				return false;
			}
			return base.ResolveDependencies();
		}

		protected override void Load()
		{
			// Set before base.Load so TerritoryCount already reports the snapshot's count during
			// it.
			territoryCount = Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Length;
			base.Load();
			SynchronizeEmpireData();
			SynchronizeTerritoriesData();
		}

		protected override void Unload()
		{
			base.Unload();
			territoryCount = -1;
			presentationEmpireInfos = null;
		}
	}
}
