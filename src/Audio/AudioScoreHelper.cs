/*
 * Scores how audible a presentation entity should be from the camera, map size and the current
 * cursor selection. SharedContext is built first: it resolves a camera and projects the viewport
 * centre and upper-left corner onto a horizontal plane, giving a focal point and two reference
 * distances. The distance helpers divide by those distances, and IsInViewport uses the context's
 * Camera, so each call needs a context built from a usable camera. The selection helpers each read
 * the presentation cursor controller's current cursor and compare its type and GUID with the
 * entity asked about.
 */
namespace Cyrotor.Mercury.Audio
{
	using Interop;
	using Mercury.Presentation;
	using Mercury.Simulation;
	using System;
	using UnityEngine;
	using Cyrotor.AI.Heuristics;
	using Mercury.Terrain;
	public static class AudioScoreHelper
	{
		/// <summary>
		/// Camera-derived reference values, passed by ref into each score computation so they are
		/// computed once and not per entity.
		/// </summary>
		public struct SharedContext
		{
			public bool NoAudioScoreDebug;
			public Camera Camera;
			public Vector3 CenterProjection;
			public Vector3 CameraPosition;
			public Vector3 UpperCornerProjection;
			public float WorldMaxDistance;
			public float ScreenMaxDistance;
			/// <summary>
			/// When no camera is found the projections stay at zero and both max distances stay at
			/// 1, so the normalizing divisions below never divide by zero.
			/// </summary>
			public SharedContext(Camera camera)
			{
				this.NoAudioScoreDebug = MercuryPreferences.NoAudioScoreDebug;
				this.Camera = camera;
				this.CenterProjection = Vector3.zero;
				this.CameraPosition = Vector3.zero;
				this.UpperCornerProjection = Vector3.zero;
				this.ScreenMaxDistance = 1f;
				this.WorldMaxDistance = 1f;
				if (this.Camera == null)
				{
					Cyrotor.Graphics.CameraGraphicService service = Cyrotor.Graphics.RenderContextAccess.GetInstance<Cyrotor.Graphics.CameraGraphicService>(context: 0);
					this.Camera = (((UnityEngine.Object)service != (UnityEngine.Object)null) ? service.Camera : null);
					// The parameter is overwritten too, so the truthiness check below also covers
					// the fallback camera.
					camera = this.Camera;
				}
				WorldSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.WorldSnapshot.PresentationData;
				if ((bool)camera)
				{
					// The viewport centre ray is intersected with the plane y = 4, giving the
					// point the camera looks at on the map.
					this.CenterProjection = AudioScoreHelper.GetViewportProjection(camera, new Vector3(0.5f, 0.5f, 0f), 4f);
					this.CameraPosition = camera.transform.position;
					this.UpperCornerProjection = AudioScoreHelper.GetViewportProjection(camera, new Vector3(0f, 1f, 0f), 4f);
					int worldWidth = presentationData.WorldWidth;
					int worldHeight = presentationData.WorldHeight;
					// Distance from the origin to the plane position of the last hex (width-1,
					// height-1); world distances are normalized against this extent of the map.
					this.WorldMaxDistance = TerrainHexagonMath.OffsetHexToPlanePosition(new Cyrotor.Hexagon.OffsetCoords(worldWidth - 1, worldHeight - 1)).magnitude;
					// Distance on the y = 4 plane from the focal point to the projected upper-left
					// viewport corner, roughly half of the visible area's diagonal.
					this.ScreenMaxDistance = Vector3.Distance(this.CenterProjection, this.UpperCornerProjection);
				}
			}
		}

		public static readonly HeuristicFloat LowestScore = new HeuristicFloat(HeuristicFloat.Type.ValueBased, 0f);
		public static readonly HeuristicFloat HighestScore = new HeuristicFloat(HeuristicFloat.Type.ValueBased, 1f);
		public static int LocalEmpireIndex => Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
		public static float GetWorldNormalizedDistanceFromCameraFocalPoint(ref Vector3 worldPosition, ref SharedContext sharedContext)
		{
			// For example, a distance of 30 with WorldMaxDistance 120 gives 0.25; anything beyond
			// the map extent clamps to 1.
			return Mathf.Clamp01(Vector3.Distance(worldPosition, sharedContext.CenterProjection) / sharedContext.WorldMaxDistance);
		}
		public static float GetFrustumNormalizedDistanceFromCameraFocalPoint(ref Vector3 worldPosition, ref SharedContext sharedContext)
		{
			return Mathf.Clamp01(Vector3.Distance(worldPosition, sharedContext.CenterProjection) / sharedContext.ScreenMaxDistance);
		}
		public static bool IsInViewport(ref Vector3 worldPosition, ref SharedContext sharedContext, out Vector3 viewportPosition)
		{
			viewportPosition = sharedContext.Camera.WorldToViewportPoint(worldPosition);
			// Bounds are inclusive on x and y only; the depth component of the viewport point is
			// not tested.
			if (viewportPosition.x >= 0f && viewportPosition.x <= 1f && viewportPosition.y >= 0f && viewportPosition.y <= 1f)
			{
				return true;
			}
			return false;
		}
		public static bool IsVisible(ref Vector3 position)
		{
			Cyrotor.Hexagon.OffsetCoords offsetCoords = TerrainHexagonMath.PlanePositionToOffsetHex(position.ToXZVector2());
			// A row outside the world height returns false before any tile index is built from it.
			if (offsetCoords.Row < 0 || offsetCoords.Row >= Cyrotor.Mercury.Interop.Snapshots.WorldSnapshot.PresentationData.WorldHeight)
			{
				return false;
			}
			WorldPosition worldPosition = new WorldPosition(offsetCoords);
			int tileIndex = worldPosition.ToTileIndex();
			return Cyrotor.Mercury.Presentation.Presentation.PresentationVisibilityController.IsTileVisible(tileIndex);
		}
		public static bool IsArmySelected(PresentationArmy presentationArmy)
		{
			Cyrotor.Mercury.Presentation.ArmyCursor armyCursor = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor as Cyrotor.Mercury.Presentation.ArmyCursor;
			if (armyCursor == null || armyCursor.EntityGUID != (SimulationEntityGUID)presentationArmy.SimulationEntityGuid)
			{
				return false;
			}
			return true;
		}
		public static bool IsAnyArmyOfEmpireSelected(int empireIndex)
		{
			if (!(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is Cyrotor.Mercury.Presentation.ArmyCursor armyCursor))
			{
				return false;
			}
			// Resolves the army behind the cursor's entity GUID and compares its empire; a
			// non-army cursor or an unknown army gives false.
			Cyrotor.Mercury.Presentation.PresentationArmy presentationArmy = Cyrotor.Mercury.Presentation.Presentation.PresentationEntityFactoryController.GetArmy((ulong)armyCursor.EntityGUID);
			if (presentationArmy == null)
			{
				return false;
			}
			return presentationArmy.EmpireIndex == empireIndex;
		}
		public static bool IsSettlementSelected(SimulationEntityGUID settlementGUID)
		{
			Cyrotor.Mercury.Presentation.SettlementCursor settlementCursor = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor as Cyrotor.Mercury.Presentation.SettlementCursor;
			if (settlementCursor == null || settlementCursor.SettlementGUID != settlementGUID)
			{
				return false;
			}
			return true;
		}
		public static bool IsAnythingSelected()
		{
			// Any cursor that is not a DefaultCursor counts as a selection, including a null
			// cursor, so this is not simply the negation of a type check on a present cursor.
			if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is Cyrotor.Mercury.Presentation.DefaultCursor)
			{
				return false;
			}
			return true;
		}
		public static bool IsNothingSelected()
		{
			return Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is Cyrotor.Mercury.Presentation.DefaultCursor;
		}
		/// <summary>
		/// Throws on a null battle; otherwise true only when a battle report cursor shows this
		/// battle's GUID.
		/// </summary>
		public static bool IsBattleFocused(PresentationBattle presentationBattle)
		{
			if (presentationBattle == null)
			{
				throw new ArgumentNullException("presentationBattle");
			}
			Cyrotor.Mercury.Presentation.BattleReportCursor battleReportCursor = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor as Cyrotor.Mercury.Presentation.BattleReportCursor;
			if (battleReportCursor == null)
			{
				return false;
			}
			return battleReportCursor.BattleGuid == presentationBattle.BattleGuid;
		}
		public static bool IsUnitSelected(PresentationBattleUnit presentationBattleUnit)
		{
			if (presentationBattleUnit == null)
			{
				throw new ArgumentNullException("presentationBattleUnit");
			}
			Cyrotor.Mercury.Presentation.BattleUnitCursor battleUnitCursor = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor as Cyrotor.Mercury.Presentation.BattleUnitCursor;
			if (battleUnitCursor == null || battleUnitCursor.BattleUnitGuid != (SimulationEntityGUID)presentationBattleUnit.SimulationEntityGuid)
			{
				return false;
			}
			return true;
		}
		private static Vector3 GetViewportProjection(Camera camera, Vector3 viewportPosition, float y)
		{
			Ray ray = camera.ViewportPointToRay(viewportPosition);
			// Ray-plane intersection. For example, origin.y = 20, direction.y = -0.5, y = 4: (20 -
			// 4) / -0.5 = -32, so the point is origin + 32 × direction, whose height is 20 - 16 =
			// 4.
			return ray.origin - ray.direction * ((ray.origin.y - y) / ray.direction.y);
		}
	}
}
