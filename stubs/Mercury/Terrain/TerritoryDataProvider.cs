// Stand-in for the game's terrain renderer TerritoryDataProvider.
using Cyrotor.Graphics;
using Cyrotor.Mercury.Interop;
using UnityEngine;

namespace Cyrotor.Mercury.Terrain
{
	public class TerritoryDataProvider : Cyrotor.Graphics.LoadableBehaviour
	{
		public virtual int TerritoryCount => default;
		public virtual PresentationEmpireInfo[] PresentationEmpireInfos => default;
		public virtual void SynchronizeTerritoriesData()
		{
		}
	}
}
