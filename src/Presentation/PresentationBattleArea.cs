using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.WorldGenerator;
using System;
using System.Linq;

namespace Cyrotor.Mercury.Presentation
{
	using Simulation;
	using UI;

	/// <summary>
	/// A battle area is internally represented as a WorldArea.
	/// On top of this area and it's layout over the battle, this structure provides various information and properties on the battle itself.
	/// </summary>
	public struct PresentationBattleArea
	{
		/// <summary>
		/// The location of this battle arena's area.
		/// </summary>
		public CustomWorldArea Area;

		/// <summary>
		/// Defines the area that has been designated for the attacker's deployment
		/// </summary>
		public CustomTileIndexArea AttackerDeploymentArea;

		/// <summary>
		/// Defines the area that has been designated for the defender's deployment
		/// </summary>
		public CustomTileIndexArea DefenderDeploymentArea;

		/// <summary>
		/// The capture points present inside the BattleArena
		/// </summary>
		public BattleCapturePoint[] CapturePoints;

		/// <summary>
		/// Contains the list of the BattleUnit per PresentationWorldPosition of the Area property
		/// </summary>
		public PresentationBattleUnit[] UnitPerPosition;

		/// <summary>
		/// Counts the capture points whose owner group is the given role; a null CapturePoints
		/// array counts as zero.
		/// </summary>
		public int GetCatpurePointNumberForRole(BattleGroupRoleType role)
		{
			int count = 0;
			int capturePointCount = CapturePoints?.Length ?? 0;
			for (int i = 0; i < capturePointCount; i++)
			{
				if (this.CapturePoints[i].OwnerGroup == role)
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Returns the first capture point at the position; with none, the out value is the default
		/// point and the result false.
		/// </summary>
		public bool TryGetCapturePointAt(WorldPosition worldPosition, out BattleCapturePoint battleCapturePoint)
		{
			int capturePointCount = CapturePoints?.Length ?? 0;
			for (int i = 0; i < capturePointCount; ++i)
			{
				if (this.CapturePoints[i].Position == worldPosition)
				{
					battleCapturePoint = this.CapturePoints[i];
					return true;
				}
			}

			battleCapturePoint = default(BattleCapturePoint);
			return false;
		}

		/// <summary>
		/// Tries to get the unit at the given world position.
		/// </summary>
		/// <returns><c>true</c>, if unit at was gotten, <c>false</c> otherwise.</returns>
		public bool TryGetUnitAt(WorldPosition worldPosition, out PresentationBattleUnit unit)
		{
			// UnitPerPosition is indexed in step with Area.Positions, so the array must be at
			// least as long as the position list.
			int positionCount = Area.Positions.Count;
			for (int i = 0; i < positionCount; ++i)
			{
				if (Area.Positions[i] == worldPosition)
				{
					unit = this.UnitPerPosition[i];				
					//case focus and detection
					if (unit != null)
					{
						// A stealth unit on a tile the visibility controller does not report as
						// detected is hidden: the lookup reports no unit rather than revealing it.
						if (unit.BattleUnitInfo.IsStealth)
						{
							if (!Presentation.PresentationVisibilityController.IsTileDetected(worldPosition))
							{
								unit = null;
								return false;
							}
						}
					}

					return unit != null;
				}
			}

			unit = null;
			return false;
		}

		/// <summary>
		/// Sets the unit at the given world position.
		/// </summary>
		public void SetUnitAt(WorldPosition worldPosition, PresentationBattleUnit unit, bool onlyIfEmpty = false)
		{
			int positionCount = Area.Positions.Count;
			for (int i = 0; i < positionCount; ++i)
			{
				if (Area.Positions[i] == worldPosition)
				{
					// With onlyIfEmpty, a filled slot is only overwritten by null, so clearing
					// always works but an occupant is never replaced.
					bool swap = unit == null || this.UnitPerPosition[i] == null;
					if (onlyIfEmpty == false || swap == true)
					{
						this.UnitPerPosition[i] = unit;
					}
					// Stops at the first matching position; a position outside the area leaves the
					// array unchanged.
					return;
				}
			}
		}

		public bool Contains(WorldPosition worldPosition)
		{
			// A default struct has a null Area, and Contains treats it as holding nothing.
			if (Area == null)
			{
				return false;
			}

            return Area.Contains(worldPosition);
		}

		public void RemoveAllUnitAts()
		{
			int positionCount = Area.Positions.Count;
			for (int i = 0; i < positionCount; ++i)
			{
				this.UnitPerPosition[i] = null;
			}
		}
	}
}
