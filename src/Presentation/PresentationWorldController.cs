/*
 * Lays a hexagonal world map out as column strips, called patches, each with its own GameObject
 * that world objects are parented to. In a cyclic world, each late update shifts every strip by
 * whole world widths so its center stays within half a world width of the camera. DoStart waits
 * for the camera service and the map providers, derives the world width and threshold, builds the
 * patches, binds quick save and quick load, and publishes itself on Presentation; DoShutdown
 * undoes this. The placement methods find a position's patch by column, offset the position from
 * the patch's theoretical origin and add the patch's current position, so results follow the
 * wrapping. The Unify helpers apply the same half-width test to arbitrary positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Cyrotor.Framework;
using Cyrotor.Framework.Game;
using Cyrotor.Framework.Input;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Settings.AntiAliasing;
using Cyrotor.Graphics.Settings.Rendering.Resolution;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Terrain;
using UnityEngine;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.Presentation
{
	public class PresentationWorldController : PresentationController
	{
		#region private fields
		/// <summary>
		/// Patch i starts at column i * MaximumNumberOfColumnsPerPatch; the array is null until
		/// DoStart builds it.
		/// </summary>
		private WorldPatch[] patches = null;
		private CameraGraphicService cameraGraphicService = null;
		private IWorldMapProvider worldMapProvider = null;
		private IWorldMapElevationProvider worldMapElevationProvider = null;
		private bool isWorldCyclic = false;
		/// <summary>
		/// X extent of one full copy of the map; a patch or position moves by this much per wrap
		/// step.
		/// </summary>
		private float worldWidth = 0.0f;
		// Input
		private ActionSubscriptionID quickSave;
		private ActionSubscriptionID quickLoad;
		/// <summary>
		/// Non-null while a quick save is in progress; this blocks another quick save and any quick
		/// load until a completion, cancel or exception callback clears it.
		/// </summary>
		private AsyncOperation quickSaveOperation = null;
		/// <summary>
		/// Half the world width plus 0.1, e.g. a width of 100 gives 50.1; x distances above this
		/// count as being on a different copy of the world.
		/// </summary>
		private float threshold = 0.0f;
		#endregion
		/// <summary>
		/// Also used as the divisor for patch lookup, so it must stay positive and unchanged once
		/// DoStart has built the patches.
		/// </summary>
		public int MaximumNumberOfColumnsPerPatch = 4;
		#region  API

		/// <summary>
		/// Check if the <paramref name="referencePosition"/> has different unified value that <paramref name="positionToUnify"/> (like a position in a cyclic world).
		/// </summary>
		/// <returns>True if <paramref name="referencePosition"/> and <paramref name="positionToUnify"/> are unified. So False of referencePosition" and <paramref name="positionToUnify"/> are not equals for this point of view.</returns>
		public bool IsPositionUnified(Vector3 referencePosition, ref Vector3 positionToUnify)
		{
			// A non-cyclic world has only one copy, so any two positions count as unified; the ref
			// argument is never changed.
			if (isWorldCyclic == false)
			{
				return true;
			}

			// Only x is compared; with a threshold of 50.1, x values 10 and 70 differ by 60 and
			// are not unified.
			if (Math.Abs(referencePosition.x - positionToUnify.x) > this.threshold)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Return if every <paramref name="positionsToUnify"/> has unified value with <paramref name="referencePosition"/>.
		/// </summary>
		public bool ArePositionUnified(Vector3 referencePosition, List<Vector3> positionsToUnify)
		{
			// An empty list also returns true, since the loop finds nothing to reject.
			if (isWorldCyclic == false)
			{
				return true;
			}

			int lCount = positionsToUnify.Count;
			for (int lIndex = 0; lIndex < lCount; ++lIndex)
			{
				if (Math.Abs(referencePosition.x - positionsToUnify[lIndex].x) > this.threshold)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Unify the postion to add translation on X axis to match a cyclic value.
		/// </summary>
		/// <param name="referencePosition">This position is the reference position. Reference postion will be used to set <paramref name="positionToUnify"/> value.</param>
		/// <param name="positionToUnify">This position will de changed to match a unified value of <paramref name="referencePosition"/></param>
		public void UnifyPositionCyclicity(Vector3 referencePosition, ref Vector3 positionToUnify)
		{
			if (this.isWorldCyclic == false)
			{
				return;
			}

			// With width 100 and threshold 50.1, a reference x of 10 and a position x of 95 give
			// -85, so one step subtracts 100 to reach -5; the distance of 15 then ends the loop.
			float lDistance = referencePosition.x - positionToUnify.x;

			while (Math.Abs(lDistance) > this.threshold)
			{
				float lTranslateValue = Math.Sign(lDistance) * this.worldWidth;

				positionToUnify.x += lTranslateValue;

				lDistance = referencePosition.x - positionToUnify.x;
			}
		}

		/// <summary>
		/// Unify all positions in the <paramref name="positionsToUnify"/> with cyclicity.
		/// </summary>
		/// <param name="referencePosition">This position is the reference position. Reference postion will be used to set every <paramref name="positionsToUnify"/> value.</param>
		public void UnifyPositionsCyclicity(Vector3 referencePosition, List<Vector3> positionsToUnify)
		{
			if (this.isWorldCyclic == false)
			{
				return;
			}

			int lCount = positionsToUnify.Count;
			for (int lIndex = 0; lIndex < lCount; ++lIndex)
			{
				// List indexers return a copy, so the element is unified in a local and written
				// back.
				var lCopy = positionsToUnify[lIndex];
				this.UnifyPositionCyclicity(referencePosition, ref lCopy);
				positionsToUnify[lIndex] = lCopy;
			}
		}

		public override IEnumerator DoStart()
		{
			// The Starting and Started notifications bracket the whole setup; everything between
			// may take several frames.
			this.OnPresentationControllerStarting();

			// Early initialization.
			this.cameraGraphicService = RenderContextAccess.GetInstance<CameraGraphicService>(0);
			// Polls each frame until the render context exposes the camera service, which
			// CreatePatch needs for cyclic placement.
			while (this.cameraGraphicService == null)
			{
				this.cameraGraphicService = RenderContextAccess.GetInstance<CameraGraphicService>(0);
				yield return null;
			}

			this.worldMapProvider = null;
			this.worldMapElevationProvider = null;

			while (this.worldMapElevationProvider == null)
			{
				// The map provider is kept once found; the loop waits only until it also exposes
				// an elevation provider.
				this.worldMapProvider = this.worldMapProvider ?? RenderContextAccess.GetInstance<IWorldMapProvider>(0);
				this.worldMapElevationProvider = this.worldMapProvider?.WorldMapElevationProvider;
				if (this.worldMapElevationProvider == null)
				{
					yield return null;
				}
			}

			// Setup world Cyclicity data
			this.isWorldCyclic = this.worldMapProvider.UseMapCycling;
			// The plane x of column MapWidth at row 0, that is, one column past the last, taken as
			// the width of the map.
			this.worldWidth = TerrainHexagonMath.OffsetHexToPlanePosition(new OffsetCoords(this.worldMapProvider.MapWidth, 0)).x;
			this.threshold = this.worldWidth * 0.5f + 0.1f;

			// Compute number of patch
			int lNumberOfFullPatch = this.worldMapProvider.MapWidth / this.MaximumNumberOfColumnsPerPatch;
			int lColumnPerPatch = (this.worldMapProvider.MapWidth % this.MaximumNumberOfColumnsPerPatch);
			if (lColumnPerPatch > 0)
			{
				this.patches = new WorldPatch[lNumberOfFullPatch + 1];
			}
			else
			{
				this.patches = new WorldPatch[lNumberOfFullPatch];
			}

			// Create the full patch
			for (int lIndex = 0; lIndex < lNumberOfFullPatch; ++lIndex)
			{
				this.patches[lIndex] = this.CreatePatch(lIndex, this.MaximumNumberOfColumnsPerPatch);
			}

			// Create the last patch if needed
			if (lColumnPerPatch > 0) 
			{
				// The short patch takes the last slot, so its LeftColumn of index *
				// MaximumNumberOfColumnsPerPatch lines up with the full patches before it.
				this.patches[this.patches.Length - 1] = this.CreatePatch(this.patches.Length - 1, lColumnPerPatch);
			}

			// Bind Input
			IActionMappingService actionMappingService = Services.GetService<IActionMappingService>();
			if (actionMappingService != null)
			{
				actionMappingService.Activate("Presentation.Game", 200, 1);
				this.quickSave = actionMappingService.Subscribe(this.RequestQuickSave, "Presentation.Game.QuickSave", ActionState.Performed);
				this.quickLoad = actionMappingService.Subscribe(this.RequestQuickLoad, "Presentation.Game.QuickLoad", ActionState.Performed);
			}

			// Published only after the patches and input bindings exist, and cleared first in
			// DoShutdown.
			Presentation.PresentationWorldController = this;
			this.OnPresentationControllerStarted();
		}

		public override IEnumerator DoShutdown()
		{
			// Cleared before teardown so the controller is no longer published while patches are
			// being destroyed.
			Presentation.PresentationWorldController = null;

			this.OnPresentationControllerShutdown();

			// Unbind Input
			IActionMappingService actionMappingService = Services.GetService<IActionMappingService>();
			// This assumes the service still exists at shutdown. The quick save and quick load
			// subscriptions are removed and the action map is deactivated here.
			actionMappingService.Unsubscribe(this.quickSave);
			actionMappingService.Unsubscribe(this.quickLoad);
			actionMappingService.Deactivate("Presentation.Game");

			// An in-progress quick save is awaited before the patches are destroyed.
			if (this.quickSaveOperation != null)
			{
				yield return this.quickSaveOperation.DoWaitForCompletion();
				this.quickSaveOperation = null;
			}

			UserInstructionWindow.Hide();

			// Delete all patches.
			for (int lIndex = 0; lIndex < this.patches.Length; ++lIndex) 
			{
				// Destroying a patch also destroys every object that SetGameObjectAt parented
				// under it.
				UnityEngine.Object.Destroy(this.patches[lIndex].GameObject);
			}

		}

		/// <summary>
		/// Parents the object to its column's patch and places it relative to the patch, so later
		/// wrapping shifts of the patch carry the object along.
		/// </summary>
		public void SetGameObjectAt(IWorldPositionable positionable, WorldPosition worldPosition)
		{
            // Get the correct patch
            ref WorldPatch patch = ref this.GetWorldPatchAtPosition(worldPosition);

            // Compute the right local position
            Vector2 localPosition = (worldPosition.ToVector2() - patch.PatchTheoreticalPosition);

            // Uses the snapshot's tile elevation when the game snapshot and its presentation data
            // exist, otherwise the map's elevation provider.
            int elevationStep = Snapshots.GameSnapshot?.PresentationData?.LocalEmpireInfo.TileInfo[worldPosition.ToTileIndex()].Elevation
				?? this.worldMapElevationProvider.GetElevation(new OffsetCoords(worldPosition.Column, worldPosition.Row));
			float elevation = TerrainHexagonMath.HexElevationStepToTerrainElevation(elevationStep);

			// Reparent and set position
			positionable.Transform.parent = patch.GameObject.transform;
            positionable.Transform.localPosition = new Vector3(localPosition.x, elevation, localPosition.y);
        }

		/// <summary>
		/// Converts a plane position to its hex to pick the patch, but keeps the exact x and z
		/// offset inside it; with needElevation the game snapshot must already exist.
		/// </summary>
		public Vector3 GetPositionInUnityWorld(Vector3 position, bool needElevation)
		{
            // Get world position
            OffsetCoords offsetCoords = TerrainHexagonMath.PlanePositionToOffsetHex(position.ToXZVector2());
			WorldPosition worldPosition = new WorldPosition(offsetCoords);

            // Get the correct patch
            ref WorldPatch patch = ref this.GetWorldPatchAtPosition(worldPosition);

            // Compute the right local position
            Vector2 localPosition = (position.ToXZVector2() - patch.PatchTheoreticalPosition);
			float elevation = position.y;
			if(needElevation)
			{
				elevation = TerrainHexagonMath.HexElevationStepToTerrainElevation(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo[worldPosition.ToTileIndex()].Elevation);
			}
			Vector3 targetPosition = new Vector3(localPosition.x, elevation, localPosition.y);

            // Place it in the patch
            return patch.PatchPosition + targetPosition;
		}

		public Vector3 GetWorldPositionInUnityWorld(WorldPosition worldPosition, bool needElevation)
		{
			// Invalid positions map to the origin instead of being looked up in a patch.
			if(worldPosition.IsWorldPositionValid() == false)
			{
				return Vector3.zero;
			}

			// Get the correct patch
			ref WorldPatch lPatch = ref this.GetWorldPatchAtPosition(worldPosition);

			// Compute the right local position
			Vector2 localPosition = (worldPosition.ToVector2() - lPatch.PatchTheoreticalPosition);
			// Elevation stays 0 when it is not requested or when no game snapshot data is
			// available.
			float lElevation = 0;

			if (needElevation)
			{
				GameSnapshot.Data gameSnapshotPresentationData = Snapshots.GameSnapshot?.PresentationData;
				if (gameSnapshotPresentationData != null)
				{
					lElevation = TerrainHexagonMath.HexElevationStepToTerrainElevation(gameSnapshotPresentationData.LocalEmpireInfo.TileInfo[worldPosition.ToTileIndex()].Elevation);
				}
			}

			Vector3 targetPosition = new Vector3(localPosition.x, lElevation, localPosition.y);

			// Place it in the patch
			return lPatch.PatchPosition + targetPosition;
		}

		/// <summary>
		/// The tile index is used as given for both the patch lookup and the elevation read.
		/// </summary>
		public Vector3 GetWorldPositionInUnityWorld(int tileIndex, bool needElevation)
		{
			// Get the correct patch
			ref WorldPatch lPatch = ref this.GetWorldPatchAtPosition(tileIndex);

			// Compute the right local position
			Vector2 localPosition = (WorldPosition.GetVector2FromTileIndex(tileIndex) - lPatch.PatchTheoreticalPosition);
			float lElevation = 0;

			if (needElevation)
			{
				lElevation = TerrainHexagonMath.HexElevationStepToTerrainElevation(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo[tileIndex].Elevation);
			}

			Vector3 targetPosition = new Vector3(localPosition.x, lElevation, localPosition.y);

			// Place it in the patch
			return lPatch.PatchPosition + targetPosition;
		}

		/// <summary>
		/// Compute the orientation on the Y axis from WorldPosition from to WorldPosition to.
		/// </summary>
		/// <param name="from">First position.</param>
		/// <param name="to">Second position.</param>
		/// <returns>The orientation as an integer on the Y axis rotation.</returns>
		public int GetWorldAngleBetweenPositions(WorldPosition from, WorldPosition to)
		{
			Vector3 src = this.GetWorldPositionInUnityWorld(from, false);
			Vector3 dest = this.GetWorldPositionInUnityWorld(to, false) - src;
			// Both points go through the patch mapping without elevation, so the angle is taken on
			// the ground plane in degrees from +Z around the up axis, and the int cast truncates
			// toward zero.
			return (int)Vector3.SignedAngle(Vector3.forward, dest, Vector3.up);
		}

		/// <summary>
		/// Uses WorldPosition.ToVector3 rather than the patch mapping, so the result does not
		/// follow cyclic patch shifts; an empty array divides zero by zero and gives NaN
		/// components.
		/// </summary>
		public Vector3 GetWorldPositionsBarycenter(WorldPosition[] worldPositions, bool needElevation = true)
		{
			Vector3 res = Vector3.zero;
			int length = worldPositions.Length;
			for (int i = 0; i < length; i++)
			{
				WorldPosition worldPosition = worldPositions[i];
				if (!worldPosition.IsWorldPositionValid())
				{
					length--;
					continue;
				}
				else
				{
					Vector3 worldPositionInUnityWorld = worldPosition.ToVector3(needElevation);
					res += worldPositionInUnityWorld;
				}
			}
			return res / length;
		}

		public Vector3 GetWorldPositionsBarycenter(OffsetCoords[] worldPositions, bool needElevation = true)
		{
			Vector3 res = Vector3.zero;
			int length = worldPositions.Length;
			for (int i = 0; i < length; i++)
			{
				WorldPosition worldPosition = new WorldPosition(worldPositions[i]);
				if (!worldPosition.IsWorldPositionValid())
				{
					length--;
					continue;
				}
				else
				{
					Vector3 worldPositionInUnityWorld = worldPosition.ToVector3(needElevation);
					res += worldPositionInUnityWorld;
				}
			}
			return res / length;
		}

		public ref WorldPatch GetWorldPatchAtPosition(WorldPosition worldPosition)
		{
			// Get the correct patch
			int lPatchIndex = worldPosition.Column / this.MaximumNumberOfColumnsPerPatch;
			return ref this.patches[lPatchIndex];
		}

		public ref WorldPatch GetWorldPatchAtPosition(int tileIndex)
		{
			// Get the correct patch
			int lRow = tileIndex / this.worldMapProvider.MapWidth;
			int lColumn = (tileIndex - lRow * this.worldMapProvider.MapWidth);
			int lPatchIndex = lColumn / this.MaximumNumberOfColumnsPerPatch;
			return ref this.patches[lPatchIndex];
		}

		public float GetWorldThreshold()
		{
			return this.threshold;
		}

		public bool IsPositionInWater(WorldPosition position)
		{
			int lTileIndex = position.ToTileIndex();
			// -1 marks a position that has no tile, which is not treated as water.
			if (lTileIndex == -1)
			{
				return false;
			}

			GameSnapshot.Data gameSnapshotPresentationData = Snapshots.GameSnapshot?.PresentationData;
			WorldSnapshot.Data worldSnapshotPresentationData = Snapshots.WorldSnapshot?.PresentationData;

			// Without both snapshots and their presentation data nothing is known about the
			// terrain, so the result is false.
			if ((Snapshots.GameSnapshot == null) || (gameSnapshotPresentationData == null) || (Snapshots.WorldSnapshot == null) || (worldSnapshotPresentationData == null))
			{
				return false;
			}

			// The tile's terrain type is used as an index into the world's terrain type
			// definitions.
			int lTerrainType = gameSnapshotPresentationData.LocalEmpireInfo.TileInfo.Data[lTileIndex].TerrainType;
			return worldSnapshotPresentationData.TerrainTypeDefinitions[lTerrainType].IsWater();
		}

		public bool IsPositionInWater(int tileIndex)
		{
			if (tileIndex == -1)
			{
				return false;
			}

			GameSnapshot.Data gameSnapshotPresentationData = Snapshots.GameSnapshot?.PresentationData;
			WorldSnapshot.Data worldSnapshotPresentationData = Snapshots.WorldSnapshot?.PresentationData;

			if ((Snapshots.GameSnapshot == null) || (gameSnapshotPresentationData == null) || (Snapshots.WorldSnapshot == null) || (worldSnapshotPresentationData == null))
			{
				return false;
			}

			int lTerrainType = gameSnapshotPresentationData.LocalEmpireInfo.TileInfo[tileIndex].TerrainType;
			return worldSnapshotPresentationData.TerrainTypeDefinitions[lTerrainType].IsWater();
		}

		#endregion
		#region MonoBehaviour Overrides

		internal override void OnLateUpdate()
		{
			// Update position each frame
			this.UpdatePosition();
		}
		#endregion
		#region private Methods
		/// <summary>
		/// Builds one patch GameObject under this controller and, in a cyclic world, places it on
		/// the copy of the world nearest the camera; cameraGraphicService must already be set,
		/// which DoStart ensures.
		/// </summary>
		private WorldPatch CreatePatch(int index, int numberOfColumn)
		{
			GameObject patchGameObject = new GameObject("Patch " + index.ToString());
			WorldPatch lPatch = new WorldPatch()
			{
				GameObject = patchGameObject,
				LeftColumn = index * this.MaximumNumberOfColumnsPerPatch,
				NumberOfColumns = numberOfColumn,
				Width = numberOfColumn * TerrainHexagonMath.TerrainUniformScale
			};
			Transform parentTransform = patchGameObject.transform;
			parentTransform.parent = this.transform;
			// The patch's unshifted origin is column LeftColumn at row 0; positions inside the
			// patch are measured from here.
			lPatch.PatchTheoreticalPosition = new WorldPosition(lPatch.LeftColumn, 0).ToVector2();

			float lDestinationPosition = lPatch.PatchTheoreticalPosition.x;

			if(this.isWorldCyclic == true)
			{
				float lCameraX = this.cameraGraphicService.Camera.transform.position.x;
				float lTranslationWidth = 0.5f * lPatch.Width;

				// For example, with width 100 and threshold 50.1, a patch at x 80 that is 10 wide
				// has its center at 85; with the camera at 0, one step moves it to -20 and sets
				// the count to 1, and the new center distance of -15 ends the loop.
				float lDistance = lDestinationPosition + lTranslationWidth - lCameraX;

				while (System.Math.Abs(lDistance) > this.threshold)
				{
					float lTranslateValue = Math.Sign(lDistance) * this.worldWidth;
					// The count goes up by one per leftward shift and down by one per rightward
					// shift.
					int lTranslationCount = lPatch.WorldTranslationCount + (Math.Sign(lDistance) > 0 ? 1 : -1);

					lDestinationPosition -= lTranslateValue;
					lPatch.WorldTranslationCount = lTranslationCount;

					lDistance = lDestinationPosition + lTranslationWidth - lCameraX;
				}
			}

			// Z is never shifted; only x wraps.
			lPatch.PatchPosition = new Vector3(lDestinationPosition, 0, lPatch.PatchTheoreticalPosition.y);
			parentTransform.position = lPatch.PatchPosition;

			return lPatch;
		}

		/// <summary>
		/// Called when the quick save action is performed.
		/// </summary>
		private void RequestQuickSave(ActionDefinition actionDefinition, ActionState actionState)
		{
			if (this.quickSaveOperation != null)
			{
				// Do not spam quick save request
				return;
			}

			IGameSerializationService gameSerializationService = Services.GetService<IGameSerializationService>();
			// If the service is missing, the operation stays null.
			this.quickSaveOperation = gameSerializationService?.QuickSave();
			this.quickSaveOperation.UponCancel(this.QuickSaveOperation_UponCancel);
			this.quickSaveOperation.UponCompletion(this.QuickSaveOperation_UponCompletion);
			this.quickSaveOperation.UponException(this.QuickSaveOperation_UponException);
		}

		private void RequestQuickLoad(ActionDefinition actionDefinition, ActionState actionState)
		{
			// A quick load is refused while a quick save is still running.
			if(this.quickSaveOperation != null)
			{
				//Can't quickload during a quicksave.
				return;
			}
			IGameSerializationService gameSerializationService = Services.GetService<IGameSerializationService>();
			gameSerializationService?.LoadLatestSave();
		}

		/// <summary>
		/// Repeats CreatePatch's wrapping test every late update, but on the patches' stored
		/// positions, and moves their transforms as well.
		/// </summary>
		private void UpdatePosition()
		{
			// Too early
			if(this.cameraGraphicService == null)
			{
				return;
			}

			if (this.isWorldCyclic == false)
			{
				return;
			}

			if (this.patches == null || this.patches.Length < 1)
			{
				return;
			}

			float lCameraX = this.cameraGraphicService.Camera.transform.position.x;

			for (int lIndex = 0; lIndex < this.patches.Length; lIndex++)
			{
				// The ref makes the writes below update the array element itself.
				ref WorldPatch lPatch = ref this.patches[lIndex];

				float lTranslationWidth = 0.5f * lPatch.Width;

				float lDistance = lPatch.PatchPosition.x + lTranslationWidth - lCameraX;

				while (System.Math.Abs(lDistance) > this.threshold)
				{
					float lTranslateValue = Math.Sign(lDistance) * this.worldWidth;
					int lTranslationCount = lPatch.WorldTranslationCount + (Math.Sign(lDistance) > 0 ? 1 : -1);

					lPatch.PatchPosition -= new Vector3(lTranslateValue, 0, 0);
					lPatch.GameObject.transform.position = lPatch.PatchPosition;
					lPatch.WorldTranslationCount = lTranslationCount;

					lDistance = lPatch.PatchPosition.x + lTranslationWidth - lCameraX;
				}
			}
		}


		/// <summary>
		/// Each of the three quick save callbacks clears the operation so that a new quick save or
		/// quick load can start.
		/// </summary>
		private void QuickSaveOperation_UponCancel()
		{
			this.quickSaveOperation = null;
		}

		private void QuickSaveOperation_UponCompletion()
		{
			this.quickSaveOperation = null;
		}

		private void QuickSaveOperation_UponException(Exception exception)
		{
			this.quickSaveOperation = null;
			Diagnostics.LogException(exception);
		}

		/// <summary>
		/// Calls are compiled only when the ASSERT symbol is defined; it logs any patch whose
		/// center is still farther than the threshold from the camera.
		/// </summary>
		[Conditional("ASSERT")]
		private void AssertWorldPatchesPosition()
		{
			if (this.isWorldCyclic == false)
			{
				return;
			}

			float lCameraX = this.cameraGraphicService.Camera.transform.position.x;

			for (int lIndex = 0; lIndex < this.patches.Length; lIndex++)
			{
				ref WorldPatch lPatch = ref this.patches[lIndex];

				float lTranslationWidth = 0.5f * lPatch.Width;

				float lDistance = lPatch.PatchPosition.x + lTranslationWidth - lCameraX;

				if (Math.Abs(lDistance) > this.threshold)
				{
					Diagnostics.LogError($"Invalid patch position. PathIndex={lIndex}. Distance={lDistance}, threshold={this.threshold}");
				}
			}
		}
		#endregion
	}
}
