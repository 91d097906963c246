/*
 * Debug cursor that, on click, forces the affinity, initial affinity or district definition of the
 * local empire's district on the highlighted tile. Each of the three values is sent only when its
 * Use flag is set, and StaticString.Empty goes in its place otherwise. Back, button down, drag and
 * button up do nothing.
 */
using Cyrotor;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;

namespace Cyrotor.Mercury.Presentation
{
	public class DistrictPainterCursor : Cursor
	{
		public override void Back()
		{
		}

		public override void OnClick(MouseButton mouseButton)
		{
			DistrictInfo districtInfo;
			// A click on a tile without a local district posts nothing, and any mouse button
			// triggers the order.
			if (!this.TryGetDistrictInfoAt(Presentation.PresentationCursorController.CurrentHighlightedPosition.ToTileIndex(), out districtInfo))
			{
				return;
			}
			SandboxManager.PostOrder(new OrderForceDistrictAffinity
			{
				DistrictGUID = districtInfo.SimulationEntityGUID,
				Affinity = (this.UseCurrentAffinity ? this.CurrentAffinity : StaticString.Empty),
				InitialAffinity = (this.UseCurrentInitialAffinity ? this.CurrentInitialAffinity : StaticString.Empty),
				DistrictDefinition = (this.UseCurrentDistrictDefinition ? this.CurrentDistrictDefinition : StaticString.Empty)
			});
		}

		public override void OnDown(MouseButton mouseButton)
		{
		}

		public override void OnDrag(MouseButton mouseButton)
		{
		}

		public override void OnUp(MouseButton mouseButton)
		{
		}

		public override void OnPositionChanged(WorldPosition worldPosition, WorldPosition last)
		{
			base.OnPositionChanged(worldPosition, last);
		}

		protected override void ActivateTutorialDomain()
		{
			PresentationTutorialController presentationTutorialController = Presentation.PresentationTutorialController;
			// Returns without setting the domain if no tutorial controller exists.
			if (presentationTutorialController == null)
			{
				return;
			}
			presentationTutorialController.SetCursorDomain(Cyrotor.Mercury.Data.Tutorial.TutorialDomain.EmpireShell, Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);
		}

		/// <summary>
		/// Linear search over the local empire's district info: the first district on the tile is
		/// returned, and default with false when none matches.
		/// </summary>
		private bool TryGetDistrictInfoAt(int position, out DistrictInfo districtInfo)
		{
			foreach (DistrictInfo candidate in ((DistrictInfo[])Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.DistrictInfo))
			{
				if (candidate.TileIndex == position)
				{
					districtInfo = candidate;
					return true;
				}
			}
			districtInfo = default(DistrictInfo);
			return false;
		}

		/// <summary>
		/// These public values are read at click time, so a change applies to the next order.
		/// </summary>
		public StaticString CurrentAffinity = new StaticString("BuildingVisualAffinity_Era6_Sweden");

		public StaticString CurrentInitialAffinity = new StaticString("BuildingVisualAffinity_Era6_Sweden");

		public StaticString CurrentDistrictDefinition = new StaticString("Extension_Base_Food");

		public bool UseCurrentAffinity;

		public bool UseCurrentInitialAffinity;

		public bool UseCurrentDistrictDefinition;
	}
}
