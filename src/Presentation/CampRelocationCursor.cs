/*
 * Placement cursor for moving a camp, with repeat placement turned off and the camp relocation
 * definition used for both evaluation and construction.
 */
using Cyrotor;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	/// <summary>
	/// Handles the cursor dedicated to the relocation of a camp.
	/// </summary>
	public class CampRelocationCursor : DistrictPlacementCursor
	{
		/// <summary>
		/// Returning false turns off repeated placement for this cursor.
		/// </summary>
		protected override bool CanRepeatPlacement
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Matches GetConstructibleDefinitionName, so the evaluated and the built definition are
		/// the same.
		/// </summary>
		protected override StaticString DistrictToEvaluate
		{
			get
			{
				return PresentationDistrict.CampRelocationDefinition;
			}
		}

		protected override StaticString GetConstructibleDefinitionName()
		{
			return PresentationDistrict.CampRelocationDefinition;
		}
	}
}
