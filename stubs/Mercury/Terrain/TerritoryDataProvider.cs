// Stand-in for the game's terrain renderer TerritoryDataProvider: holds the territory states set on it.
using System.Collections.Generic;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Interop;
using UnityEngine;

namespace Cyrotor.Mercury.Terrain
{
	public class TerritoryDataProvider : Cyrotor.Graphics.LoadableBehaviour
	{
		private readonly Dictionary<int, int> empireIndexPerTerritory = new Dictionary<int, int>();

		private readonly Dictionary<int, int> regionIndexPerTerritory = new Dictionary<int, int>();

		private readonly HashSet<int> highlightedTerritories = new HashSet<int>();

		public virtual int TerritoryCount => default;

		public virtual PresentationEmpireInfo[] PresentationEmpireInfos => default;

		public bool IsUpdating { get; private set; }

		public virtual void SynchronizeTerritoriesData()
		{
		}

		public int GetTerritoryEmpireIndex(int territoryIndex)
		{
			return this.empireIndexPerTerritory.TryGetValue(territoryIndex, out int empireIndex) ? empireIndex : -1;
		}

		public int GetTerritoryRegionIndex(int territoryIndex)
		{
			return this.regionIndexPerTerritory.TryGetValue(territoryIndex, out int regionIndex) ? regionIndex : -1;
		}

		public bool IsTerritoryHighlighted(int territoryIndex)
		{
			return this.highlightedTerritories.Contains(territoryIndex);
		}

		protected void CreateOrResizeBuffers()
		{
		}

		protected void BeginUpdate()
		{
			this.IsUpdating = true;
		}

		protected void EndUpdate()
		{
			this.IsUpdating = false;
		}

		protected void SetTerritoryAsClaimed(int territoryIndex, int empireIndex)
		{
			this.empireIndexPerTerritory[territoryIndex] = empireIndex;
		}

		protected void SetTerritoryAsNeutral(int territoryIndex)
		{
			this.empireIndexPerTerritory.Remove(territoryIndex);
		}

		protected void SetTerritoryHighlighted(int territoryIndex, bool highlighted)
		{
			if (highlighted)
			{
				this.highlightedTerritories.Add(territoryIndex);
			}
			else
			{
				this.highlightedTerritories.Remove(territoryIndex);
			}
		}

		protected void AttachTerritoryToRegion(int territoryIndex, int regionIndex)
		{
			this.regionIndexPerTerritory[territoryIndex] = regionIndex;
		}

		protected void DetachTerritoryFromRegion(int territoryIndex)
		{
			this.regionIndexPerTerritory.Remove(territoryIndex);
		}
	}
}
