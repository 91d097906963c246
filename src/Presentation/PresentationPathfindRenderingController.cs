/*
 * Draws a pathfinding preview on the map and drives the tile feedbacks that go with it. The Fill*
 * and AddVisualPathStep methods reset state and write PathfindVisualInfo entries from index 0,
 * built from A* results or from explicit positions, and most of them also fade the path in or
 * refresh zone-of-control feedbacks per path tile and hex direction. On each pre-cull event,
 * UpdatePathfindChips uploads the entries to a GPU buffer. Two compute passes then expand them
 * into chips, and every PathFindChipRenderOutput draws those chips through its own command buffer.
 * DoStart must load settings, materials, the icon atlas and render services before OnPreCullEvent
 * is registered. DoShutdown and OnDestroy release the GPU resources.
 */
using System;
using System.Collections;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Asset;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Atlas;
using Cyrotor.Graphics.Compositing;
using Cyrotor.Graphics.Extensions;
using Cyrotor.Graphics.Fx;
using Cyrotor.Graphics.Profiling;
using Cyrotor.Graphics.Rendering;
using Cyrotor.Graphics.RenderPasses;
using Cyrotor.Graphics.RenderPasses.Implementations.Default;
using Cyrotor.Graphics.Tools;
using Cyrotor.Hexagon;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Fx;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using UnityEngine;
using UnityEngine.Rendering;
using PathfindTransition = Cyrotor.Mercury.Simulation.TransitionFlags;
using Guid = Cyrotor.Framework.Guid;

namespace Cyrotor.Mercury.Presentation {
	public class PresentationPathfindRenderingController : PresentationController {

		/// <summary>
		/// The ordinal of each value indexes iconTypeToTexcoords. DoStart looks up every name
		/// except None in the icons atlas, so renaming or reordering values changes which atlas
		/// element an icon uses.
		/// </summary>
		public enum IconType {
			None,
			Attack,
			Embark,
			Debark,
			Transfert,
			Ransack,
			SettleCamp,
			SettleCapital,
			Siege,
			ForbiddenMove,
			ForbiddenAttack,
			RangedAttack,
			Teleport,
			Swap,
			CutForest,
			BattleMove,
			ActionFailed,
			ZoneOfControl,
			EnterRiver,
			Split,
			ClimbWall,
		}

		/// <summary>
		/// Disabled has the same bit as Straight (1 &lt;&lt; 0), so the two can't be told apart.
		/// None is its own bit (1 &lt;&lt; 1), not zero. The value is cast to uint for the GPU.
		/// </summary>
		[Flags]
		public enum LineStyleFlags {
			Straight = (1 << 0),
			Disabled = Straight,
			None = (1 << 1),
			Curved = (1 << 2),
			Dotted = (1 << 3),
			Arrow = (1 << 4),
		}

		public enum DebugOptionEnum {
			None,
			SourceEntityInfo,
			PresentationInfo
		}

		/// <summary>
		/// Sets the length of PathFindVisualInfos. That length sizes the GPU visual-info buffer at
		/// 1024 entries and the chip buffer at 1024 * SubChipCount.
		/// </summary>
		public const int MaxVisualInfo = 1024;

		[System.Serializable]
		public struct PathfindVisualInfo {
			public OffsetCoords OffsetCoords;
			public Vector3 Position;
			public int TurnToReach;
			public bool ShowTurnIndex;
			public bool IconOnLine;
			public IconType IconType;
			public LineStyleFlags LineStyle;
			public LineStyleFlags SecondLineStyle;
			public float SecondLineAbscissa;
			public int SecondLineTurnToReach;
			public float Cost;
			public PathfindVisualInfo(OffsetCoords offsetCoords, Vector3 position, int turnToReach, bool showTurnIndex, IconType iconeIndex, LineStyleFlags lineStyle, LineStyleFlags secondLineStyle, float secondLineAbscissa, int secondLineTurnToReach, float cost, bool  iconOnLine = false) {
				this.OffsetCoords = offsetCoords;
				this.Position = position;
				this.TurnToReach = turnToReach;
				this.ShowTurnIndex = showTurnIndex;
				this.IconType = iconeIndex;
				this.LineStyle = lineStyle;
				this.SecondLineStyle = secondLineStyle;
				this.SecondLineAbscissa = secondLineAbscissa;
				this.SecondLineTurnToReach = secondLineTurnToReach;
				this.Cost = cost;
				this.IconOnLine = iconOnLine;
			}
        }

		private struct LineOfSightBlockerFeedback {
			public int TileIndex;
			public int FeedbackIndex;
		}

		/// <summary>
		/// One slot per path tile. A TileIndex of -1 marks an unassigned slot. Each of the six ids
		/// in FeedbackIdPerDirection counts as a running feedback when it is greater than 0.
		/// </summary>
		private struct ZoneOfControlFeedbackPerTile {
			public int TileIndex;
			public int[] FeedbackIdPerDirection;
		}

		/// <summary>
		/// Number of valid entries in PathFindVisualInfos. Every writer stores at this index and
		/// then increments it, and Reset sets it back to 0.
		/// </summary>
		public int VisualInfoCount = 0;

		[System.NonSerialized]
		public PathfindVisualInfo[] PathFindVisualInfos = new PathfindVisualInfo[MaxVisualInfo];

		private static StaticString battleTileFeedbackName = "Pathfinding_BattleTileFeedback";

		/// <summary>
		/// Feedback id returned by StartFeedback for the blocker tile of a ranged attack. Only
		/// values above 0 are treated as running.
		/// </summary>
		private int lineOfSightBlockerFeedback = 0;

		/// <summary>
		/// Grows to StepCount + 1 when a longer path arrives and is never shrunk. Only the first
		/// zoneOfControlFeedbackCount slots are live.
		/// </summary>
		private ZoneOfControlFeedbackPerTile[] zoneOfControlFeedbacks = new ZoneOfControlFeedbackPerTile[0];

		private StaticString zoneOfControlFeedbackGroupName = "WorldZoneOfControlFeedbacks";

		private bool refreshFullPathEachFrame = false;
		/// <summary>
		/// Remembers whether the last update read the battle map or the world map, so the
		/// snapshot-change handler rereads the same map.
		/// </summary>
		private Mercury.Simulation.PathfindType lastPathfindType;
		/// <summary>
		/// Number of live slots from the last update, which is the path step count + 1.
		/// ClearZoneOfControlFeedback sets it back to 0.
		/// </summary>
		private int zoneOfControlFeedbackCount = 0;

		/// <summary>
		/// Builds an attack preview. Feedbacks and entries are cleared first. The unit's remaining
		/// move path is optionally prepended, and then a start entry and a target entry are added.
		/// With a blocker, the line is split at the blocker's share of the distance. Example: start
		/// 3 tiles and target 1 tile from the blocker gives 3 / (3 + 1) = 0.75, so the first part
		/// is drawn solid and the rest dotted.
		/// </summary>
		public void FillVisualPathForBattleUnitAttack(PresentationUnitHolder sourceEntity, WorldPosition targetPosition, IconType icon, LineStyleFlags lineStyle, int turn, int blockerTileIndex) {
			this.ClearZoneOfControlFeedback();
			this.ClearLineOfSightBlockerFeedback();
			this.Reset();
			this.sourceEntity = sourceEntity;
			this.previewPath = true;
			WorldPosition startPosition = sourceEntity.WorldPosition;

			var battleUnit = sourceEntity as PresentationBattleUnit;
			// A battle unit with a pending move draws its remaining steps from CurrentPathIndex
			// on. The attack line then starts from the path's final tile instead of the unit's
			// current tile.
			if (battleUnit && battleUnit.Path.StepCount > 0) {
				int count = battleUnit.Path.StepCount - battleUnit.CurrentPathIndex;
				this.FillVisualPath(ref battleUnit.Path, battleUnit.CurrentPathIndex, count);
				int targetTileIndex = battleUnit.Path.Steps[battleUnit.Path.StepCount - 1].TileIndex;
				startPosition = new WorldPosition(targetTileIndex);
			}

			int visualTurn = turn;
			LineStyleFlags secondLineStyle = LineStyleFlags.None;
			float secondLineAbcissa = 1f;
			// Dotted is moved from the main style to the second style, so only the part past the
			// split is dotted. The entries then carry turn 0, while visualTurn keeps the real turn
			// for SecondLineTurnToReach.
			if (blockerTileIndex != -1) {
				float visualStartDistance = startPosition.GetDistance(blockerTileIndex);
				float targetDistance = targetPosition.GetDistance(blockerTileIndex);
				float totalDist = visualStartDistance + targetDistance;

				lineStyle &= ~LineStyleFlags.Dotted;

				secondLineStyle = LineStyleFlags.Dotted;
				secondLineAbcissa = visualStartDistance / totalDist;
				visualTurn = turn;
				turn = 0;
			}

			this.PathFindVisualInfos[this.VisualInfoCount] = new PathfindVisualInfo(startPosition.ToHexagonOffsetCoords(), this.WorldPositionInUnityWorld(startPosition), turn, false, IconType.None, LineStyleFlags.Straight, LineStyleFlags.None, 1f, turn, 0);
			this.VisualInfoCount++;
			// The target entry carries the icon, both line styles and the split ratio. The start
			// entry always uses Straight with no icon.
			this.PathFindVisualInfos[this.VisualInfoCount] = new PathfindVisualInfo(targetPosition.ToHexagonOffsetCoords(), this.WorldPositionInUnityWorld(targetPosition), turn, false, icon, lineStyle, secondLineStyle, secondLineAbcissa, visualTurn, 0);
			this.VisualInfoCount++;

			// The blocker tile gets a RangeAttack tile feedback. Its id is kept so
			// ClearLineOfSightBlockerFeedback can stop it on the next fill or in HidePath.
			if (blockerTileIndex >= 0) {
				this.lineOfSightBlockerFeedback = Presentation.PresentationTileFeedbackController.StartFeedback(blockerTileIndex, 0f, ref battleTileFeedbackName, PresentationEntityLevelBuildEnums.TileFeedback.RangeAttack, PresentationTileFeedbackController.OptionsEnum.None, 0);
			}

			this.FadeInOut(true);
		}

		/// <summary>
		/// Same as the attack preview but with no prepended path and no blocker: one start entry at
		/// the unit and one target entry with the icon, both at the given turn.
		/// </summary>
		public void FillVisualPathForBattleUnitTeleport(PresentationUnitHolder sourceEntity, WorldPosition targetPosition, IconType icon, LineStyleFlags lineStyle, int turn) {
			this.ClearZoneOfControlFeedback();
			this.ClearLineOfSightBlockerFeedback();
			this.Reset();
			this.sourceEntity = sourceEntity;
			this.previewPath = true;
			WorldPosition startPosition = sourceEntity.WorldPosition;

			this.PathFindVisualInfos[this.VisualInfoCount] = new PathfindVisualInfo(startPosition.ToHexagonOffsetCoords(), this.WorldPositionInUnityWorld(startPosition), turn, false, IconType.None, LineStyleFlags.Straight, LineStyleFlags.None, 1f, turn, 0, false);
			this.VisualInfoCount++;
			this.PathFindVisualInfos[this.VisualInfoCount] = new PathfindVisualInfo(targetPosition.ToHexagonOffsetCoords(), this.WorldPositionInUnityWorld(targetPosition), turn, false, icon, lineStyle, LineStyleFlags.None, 1f, turn, 0);
			this.VisualInfoCount++;

			this.FadeInOut(true);
		}

		/// <summary>
		/// Stops the blocker feedback only when an id above 0 is held. The id is passed by ref to
		/// StopFeedback.
		/// </summary>
		private void ClearLineOfSightBlockerFeedback() { 
			if (this.lineOfSightBlockerFeedback > 0) { 
				Presentation.PresentationTileFeedbackController.StopFeedback(ref lineOfSightBlockerFeedback);
			}
		}

		/// <summary>
		/// Keeps one feedback slot per tile: slot 0 is the entity's start tile and slot i + 1 is
		/// path step i. Slots past the new count are stopped. For each live slot, a direction's
		/// feedback is started when the zone-of-control bit is set and none is running, and stopped
		/// when it runs but the bit is clear. Example: a 3-step path after a 6-step one keeps 4
		/// slots and stops slots 6 down to 4.
		/// </summary>
		protected void UpdateZoneOfControlFeedback(int entityStartTileIndex, ref AStarResults path, PathfindType pathfindType) { 
			int count = path.StepCount + 1;
			// New slots, from the previous live count up, get TileIndex -1 and a six-entry id
			// array, so the per-direction loops below can index them.
			if (count > this.zoneOfControlFeedbacks.Length) { 
				System.Array.Resize(ref this.zoneOfControlFeedbacks, count);
				for (int i = this.zoneOfControlFeedbackCount; i < count; ++i) { 
					this.zoneOfControlFeedbacks[i].TileIndex = -1;
					this.zoneOfControlFeedbacks[i].FeedbackIdPerDirection = new int[6];
				}
			}
			// Walks backward from the old live count to the new one, stopping all six direction
			// feedbacks of each dropped slot.
			for (int i = this.zoneOfControlFeedbackCount - 1; i >= count; --i) {
				ref ZoneOfControlFeedbackPerTile feedback = ref this.zoneOfControlFeedbacks[i];
				feedback.TileIndex = -1;
				for (int direction = 0; direction < 6; ++direction) {
					Presentation.PresentationTileFeedbackController.StopFeedback(ref feedback.FeedbackIdPerDirection[direction]);
				}
			}

			ZoneOfControlTileInfo[] zocInfos;
			// Any path type with the BattleMap bit reads the battle-map snapshot. Every other type
			// reads the world map.
			if ((pathfindType & Mercury.Simulation.PathfindType.BattleMap) != 0) {
				this.lastPathfindType = Mercury.Simulation.PathfindType.BattleMap;
				zocInfos = Mercury.Interop.Snapshots.ZoneOfControlSnapshot.PresentationData.BattleMap;
			} else {
				this.lastPathfindType = Mercury.Simulation.PathfindType.GameMap;
				zocInfos = Mercury.Interop.Snapshots.ZoneOfControlSnapshot.PresentationData.WorldMap;
			}

			this.zoneOfControlFeedbackCount = count;

			// When the start tile differs from the tile this slot tracked, all six feedbacks are
			// stopped first, so the loop below restarts them on the new tile.
			ref ZoneOfControlFeedbackPerTile entityStartFeedback = ref this.zoneOfControlFeedbacks[0];
			if (entityStartFeedback.TileIndex != entityStartTileIndex) { 
				entityStartFeedback.TileIndex = entityStartTileIndex; 
				for (int direction = 0; direction < 6; ++direction) {
					Presentation.PresentationTileFeedbackController.StopFeedback(ref entityStartFeedback.FeedbackIdPerDirection[direction]);
				}
			}
			ref ZoneOfControlTileInfo entityStartZocInfo = ref zocInfos[entityStartTileIndex];
			
			// Bit d of IsInfluencedByDirection marks direction d. Example: a mask of 0b000101
			// gives feedbacks for directions 0 and 2, rotated 0 and -120 degrees.
			for (int direction = 0; direction < 6; ++direction) { 
				int directionFlag = (1 << direction);
				bool zocInDirection = (entityStartZocInfo.IsInfluencedByDirection & directionFlag) != 0;
				bool feedbackInDirection = entityStartFeedback.FeedbackIdPerDirection[direction] > 0;
				if (zocInDirection && !feedbackInDirection) {
					int effectRotation = direction * -60;
					entityStartFeedback.FeedbackIdPerDirection[direction] = Presentation.PresentationTileFeedbackController.StartFeedback(entityStartFeedback.TileIndex, effectRotation, ref zoneOfControlFeedbackGroupName, PresentationEntityLevelBuildEnums.TileFeedback.ZoneOfControl, PresentationTileFeedbackController.OptionsEnum.None);
				} else if (feedbackInDirection && !zocInDirection) {
					Presentation.PresentationTileFeedbackController.StopFeedback(ref entityStartFeedback.FeedbackIdPerDirection[direction]);
				}
			}

			// Path steps use slots shifted by one. A slot whose tile changed is wiped before the
			// same per-direction comparison runs.
			for (int i = 0; i < path.StepCount; ++i) {
				ref AstarStep step = ref path.Steps[i];
				ref ZoneOfControlFeedbackPerTile feedbackPerTile = ref this.zoneOfControlFeedbacks[i + 1];
				if (feedbackPerTile.TileIndex != step.TileIndex) {
					feedbackPerTile.TileIndex = step.TileIndex;
					for (int direction = 0; direction < 6; ++direction) {
						Presentation.PresentationTileFeedbackController.StopFeedback(ref feedbackPerTile.FeedbackIdPerDirection[direction]);
					}
				}

				ref ZoneOfControlTileInfo zocInfo = ref zocInfos[step.TileIndex];
				for (int direction = 0; direction < 6; ++direction) {
					int directionFlag = (1 << direction);
					bool zocInDirection = (zocInfo.IsInfluencedByDirection & directionFlag) != 0;
					bool feedbackInDirection = feedbackPerTile.FeedbackIdPerDirection[direction] > 0;
					if (zocInDirection && !feedbackInDirection) {
						int effectRotation = direction * -60;
						feedbackPerTile.FeedbackIdPerDirection[direction] = Presentation.PresentationTileFeedbackController.StartFeedback(feedbackPerTile.TileIndex, effectRotation, ref zoneOfControlFeedbackGroupName, PresentationEntityLevelBuildEnums.TileFeedback.ZoneOfControl, PresentationTileFeedbackController.OptionsEnum.None);
					} else if (feedbackInDirection && !zocInDirection) {
						Presentation.PresentationTileFeedbackController.StopFeedback(ref feedbackPerTile.FeedbackIdPerDirection[direction]);
					}
				}
			}
		}

		/// <summary>
		/// Stops every direction feedback of every live slot and marks the slots unassigned. The
		/// array keeps its size for reuse.
		/// </summary>
		protected void ClearZoneOfControlFeedback() {
			for (int i = 0; i < this.zoneOfControlFeedbackCount; ++i) {
				ref ZoneOfControlFeedbackPerTile feedback = ref this.zoneOfControlFeedbacks[i];
				feedback.TileIndex = -1;
				for (int direction = 0; direction < 6; ++direction) {
					Presentation.PresentationTileFeedbackController.StopFeedback(ref feedback.FeedbackIdPerDirection[direction]);
				}
			}
			this.zoneOfControlFeedbackCount = 0;
		}

		/// <summary>
		/// Reruns the per-direction start/stop comparison against the new snapshot data for the
		/// tiles already assigned. No slot changes tile here.
		/// </summary>
		private void ZoneOfControlSnapshot_PresentationDataChanged() { 
			ZoneOfControlTileInfo[] zocInfos;
			if ((this.lastPathfindType & Mercury.Simulation.PathfindType.BattleMap) != 0) {
				zocInfos = Mercury.Interop.Snapshots.ZoneOfControlSnapshot.PresentationData.BattleMap;
			} else {
				zocInfos = Mercury.Interop.Snapshots.ZoneOfControlSnapshot.PresentationData.WorldMap;
			}
			for (int i = 0; i < this.zoneOfControlFeedbackCount; ++i) {
				ref ZoneOfControlFeedbackPerTile feedbackPerTile = ref this.zoneOfControlFeedbacks[i];
				ref ZoneOfControlTileInfo zocInfo = ref zocInfos[feedbackPerTile.TileIndex];
				for (int direction = 0; direction < 6; ++direction) {
					int directionFlag = (1 << direction);
					bool zocInDirection = (zocInfo.IsInfluencedByDirection & directionFlag) != 0;
					bool feedbackInDirection = feedbackPerTile.FeedbackIdPerDirection[direction] > 0;
					if (zocInDirection && !feedbackInDirection) {
						int effectRotation = direction * -60;
						feedbackPerTile.FeedbackIdPerDirection[direction] = Presentation.PresentationTileFeedbackController.StartFeedback(feedbackPerTile.TileIndex, effectRotation, ref zoneOfControlFeedbackGroupName, PresentationEntityLevelBuildEnums.TileFeedback.ZoneOfControl, PresentationTileFeedbackController.OptionsEnum.None);
					} else if (feedbackInDirection && !zocInDirection) {
						Presentation.PresentationTileFeedbackController.StopFeedback(ref feedbackPerTile.FeedbackIdPerDirection[direction]);
					}
				}
			}
		}
	#region PresentationController

		/// <summary>
		/// One drawing target. It owns a material instance, a command buffer registered on a camera
		/// event, and a list of draw modes. Draw and Hide use commandBuffer directly, so they
		/// expect Load to have succeeded. Because this is a struct, the controller calls its
		/// methods on renderOutputs elements in place, so the changes stick.
		/// </summary>
		[Serializable]
		public struct PathFindChipRenderOutput {
			[Serializable]
			public struct DrawMode {
				public MeshTopology MeshTopology;
				public int VertexPerPrimitive;
				public string[] Keywords;

				/// <summary>
				/// Triangles with six vertices per chip, which is two triangles per chip, and no
				/// keywords.
				/// </summary>
				static public DrawMode DefaultValue {get {
					DrawMode result;
					result.MeshTopology = MeshTopology.Triangles;
					result.VertexPerPrimitive = 6;
					result.Keywords = null;
					return result;
				}}

				/// <summary>
				/// Null or empty keyword lists do nothing. Disable below mirrors this.
				/// </summary>
				public void Enable(Material material) {
	 				int keywordsCount = this.Keywords != null ? this.Keywords.Length : 0;
					for (int keywordIndex = 0; keywordIndex < keywordsCount; ++keywordIndex) {
						material.EnableKeyword(this.Keywords[keywordIndex]);
					}
				}

				public void Disable(Material material) {
	 				int keywordsCount = this.Keywords != null ? this.Keywords.Length : 0;
					for (int keywordIndex = 0; keywordIndex < keywordsCount; ++keywordIndex) {
						material.DisableKeyword(this.Keywords[keywordIndex]);
					}
				}
			}

			[SerializeField, Cyrotor.Graphics.RenderContext.RenderContextAttribute]
			private int renderContext;

			[SerializeField]
			private CameraEventAndPriority cameraEventAndPriority;

			[SerializeField,FakeAssetReference(typeof(Material))]
			private Guid material;

			[SerializeField]
			private int shaderPassIndex;

			/// <summary>
			/// The inspector range is 0..10. Draw clamps the index to the last defined mode.
			/// </summary>
			[SerializeField,Range(0,10)]
			private int drawModeIndex;

			[SerializeField]
			private DrawMode[] drawModes;

			[NonSerialized]
			private CommandBuffer commandBuffer;

			[NonSerialized]
			private CameraGraphicService cameraGraphicService;

			[NonSerialized]
			private bool loaded;

			[NonSerialized]
			private Material loadedMaterial;

			/// <summary>
			/// Index of the mode whose keywords are currently enabled. Draw compares it with
			/// drawModeIndex and swaps keywords when they differ.
			/// </summary>
			[NonSerialized]
			private int lastDrawModeIndex;

			/// <summary>
			/// Uses the AfterForwardAlpha camera event at priority 0, a null material id and one
			/// default draw mode.
			/// </summary>
			public static PathFindChipRenderOutput DefaultValue() {
				PathFindChipRenderOutput result;
				result.renderContext = 0;
				result.cameraEventAndPriority = new CameraEventAndPriority(CameraEvent.AfterForwardAlpha, 0f);
				result.material = Guid.Null;
				result.shaderPassIndex = 0;
				result.drawModes = new DrawMode[]{DrawMode.DefaultValue};
				result.drawModeIndex = 0;
				result.lastDrawModeIndex = 0;
				result.commandBuffer = null;
				result.cameraGraphicService = null;
				result.loadedMaterial = null;
				result.loaded = false;
				return result;
			}

			/// <summary>
			/// Rerecords the command buffer every call: one DrawProcedural with VertexPerPrimitive
			/// * chipCount vertices and a single instance. Example: 6 vertices per chip and 40
			/// chips give 240 vertices. A drawModeIndex of 5 with 2 modes draws with mode 1.
			/// </summary>
			public void Draw(int chipCount, MaterialPropertyBlock materialPropertyBlock, PathfindRenderingSettings pathfindRenderingSettings) {
				// Clearing first leaves only this frame's draw in the registered buffer.
				this.commandBuffer.Clear();

				if (this.lastDrawModeIndex != this.drawModeIndex) {
					this.DisableDrawMode(this.lastDrawModeIndex);
					this.EnableDrawMode(this.drawModeIndex);
					this.lastDrawModeIndex = this.drawModeIndex;
				}

				int drawModeCount = this.drawModes != null ? this.drawModes.Length : 0;
				if (drawModeCount > 0) { 
					int drawModeIndex = System.Math.Min(drawModeCount - 1, this.drawModeIndex);
					this.commandBuffer.DrawProcedural(
						Matrix4x4.identity,
						this.loadedMaterial,
						this.shaderPassIndex,
						this.drawModes[drawModeIndex].MeshTopology,
						this.drawModes[drawModeIndex].VertexPerPrimitive * chipCount,
						1,
						materialPropertyBlock);
				}
			}

			/// <summary>
			/// The buffer stays registered but empty, so nothing is drawn until the next Draw.
			/// </summary>
			public void Hide() {
				this.commandBuffer.Clear();
			}

			/// <summary>
			/// Returns false while no CameraGraphicService exists in the render context, so DoStart
			/// retries on a later frame. On success, it creates a material instance through the
			/// settings' ShaderReplacement and resets the draw mode to 0 with its keywords enabled.
			/// It creates and registers the command buffer only once.
			/// </summary>
			public bool Load(string context, PathfindRenderingSettings pathfindRenderingSettings) {
				while (this.cameraGraphicService == null) {
					this.cameraGraphicService = RenderContextAccess.GetInstance<CameraGraphicService>(this.renderContext);
					if (this.cameraGraphicService == null)
						return false;
				}

        		bool result = true;

		        if (this.material.IsNull) {
          			Diagnostics.LogError("In " + context + " please define a valid material");
                	this.loadedMaterial = null;
					result = false;
        		} else {
          			// A null fallback lets a missing asset be reported below instead of failing
          			// inside the load call.
          			Material newMaterial = AssetDatabase.TryLoadAsset<Material>(this.material, (Material)null);
					if (newMaterial == null) {
						Diagnostics.LogError($"In {context} Unable to load material {this.material}");
						result = false;
					} else {
						// The instance is owned by this output and is destroyed with
						// DestroyImmediate in Unload.
						this.loadedMaterial = pathfindRenderingSettings.ShaderReplacement.CreateInstance(newMaterial);
						this.drawModeIndex = 0;
						this.lastDrawModeIndex = 0;
						this.EnableDrawMode(this.drawModeIndex);
					}
        		}

        		// The null check keeps a repeated Load from registering a second command buffer.
        		if (result && this.commandBuffer == null) {
          			this.commandBuffer = new CommandBuffer();
          			this.commandBuffer.name = $"{typeof(PathFindChipRenderOutput)}-{(!this.material.IsNull ? this.loadedMaterial.name : "null")}";
          			this.cameraEventAndPriority.RegisterCommandBuffer(this.cameraGraphicService, this.commandBuffer, this);
        		}
				
        		this.loaded = result;
        		return result;
      		}

	  		/// <summary>
	  		/// Unregisters and releases the command buffer, turns off the active mode's keywords
	  		/// and destroys the material instance. Each step checks for null first, so it also runs
	  		/// on an output whose Load never succeeded.
	  		/// </summary>
	  		public void Unload() {
        		if (this.cameraEventAndPriority.Registered && this.cameraGraphicService != null && this.commandBuffer != null) {
          			this.cameraEventAndPriority.UnregisterCommandBufferIFN(this.cameraGraphicService, this.commandBuffer);
        		}

				if (this.commandBuffer != null) {
          			this.commandBuffer.Release();
				}
		        
				if (this.loadedMaterial != null) {
          			this.DisableDrawMode(this.drawModeIndex);
          			UnityEngine.Object.DestroyImmediate((UnityEngine.Object) this.loadedMaterial);
        		}

		        this.loadedMaterial = null;
		        this.cameraGraphicService = null;
		        this.commandBuffer = null;
		        this.loaded = false;
      		}

			/// <summary>
			/// Enables the keywords of the current draw mode when its index is within the array. An
			/// out-of-range index does nothing.
			/// </summary>
			private void EnableDrawMode(int drawModeIndex) {
				int drawModeCount = this.drawModes != null ? this.drawModes.Length : 0;
				if (this.drawModeIndex < drawModeCount) { 
					this.drawModes[this.drawModeIndex].Enable(this.loadedMaterial);
				}
			}
			
			private void DisableDrawMode(int drawModeIndex) {
				int drawModeCount = this.drawModes != null ? this.drawModes.Length : 0;
				if (drawModeIndex < drawModeCount) { 
					this.drawModes[drawModeIndex].Disable(this.loadedMaterial);
				}
			}
		}

		/// <summary>
		/// Every output draws the same chips with the same property block, each with its own
		/// material, pass and camera event.
		/// </summary>
		[SerializeField]
		private PathFindChipRenderOutput[] renderOutputs = new PathFindChipRenderOutput[]{ PathFindChipRenderOutput.DefaultValue() } ;

		/// <summary>
		/// Selects which render context RenderContextAccess searches for the fog-of-war,
		/// hex-buffer, camera and render-feature services.
		/// </summary>
		[SerializeField, Cyrotor.Graphics.RenderContext.RenderContextAttribute]
    	private int renderContext = 0;

	  	[SerializeField, FakeAssetReference(typeof(Cyrotor.Graphics.Atlas.DefaultTextureAtlas))]
		private Cyrotor.Framework.Guid iconsAtlas = Cyrotor.Framework.Guid.Null;
	
	  	[SerializeField, FakeAssetReference(typeof(PathfindRenderingSettings))]
      	private Cyrotor.Framework.Guid pathfindRenderingSettings = Cyrotor.Framework.Guid.Null;

		/// <summary>
		/// Passed to RegisterPreCullEvent to order this handler among other pre-cull listeners.
		/// </summary>
		[SerializeField]
		private float preCullPriority = 5f;


		/// <summary>
		/// Shared by all render outputs. It is refilled with buffers and values on every pre-cull
		/// while the path shows.
		/// </summary>
		private MaterialPropertyBlock materialPropertyBlock;
		/// <summary>
		/// Double-buffered GPU copy of PathFindVisualInfos. Both compute passes read it.
		/// </summary>
		private ReadWriteBuffer1D<PathfindVisualInfoGpuType> pathfindVisualInfoBuffer;
		/// <summary>
		/// Chip buffer: the compute passes receive it as a front buffer, and the draw material
		/// reads it from the property block.
		/// </summary>
		private ReadWriteBuffer1D<PathFindChipInfo> pathfindChipInfoBuffer;

		[NonSerialized]
		private Mercury.Terrain.FogOfWarRenderer fogOfWarRenderer;

		[NonSerialized]
		private CameraGraphicService cameraGraphicService;

		[NonSerialized]
		private ConstHexBufferProvider constHexBufferProvider;

		[NonSerialized]
		private RenderFeatureProvider renderFeatureProvider;

		[NonSerialized]
		private PathfindRenderingSettings pathfindRenderingSettingsLoaded;

		[NonSerialized]
		private PathfindRenderingTechnicalSettings technicalSettingsLoaded;

		/// <summary>
		/// Fixed asset id for the technical settings, which provide the two compute passes.
		/// </summary>
		static readonly Guid TechnicalSettings = new Guid("8e58444cab807bb49bba20a3afb00ef1");

		/// <summary>
		/// First visual entry still drawn. Entries before it are treated as already travelled.
		/// </summary>
		[NonSerialized]
		private int pathIndex;

		/// <summary>
		/// Set by FadeInOut when fading in, and cleared only by HideRenderOutputs. OnPreCullEvent
		/// draws only while it is true.
		/// </summary>
		[NonSerialized]
		private bool showingPath;

		/// <summary>
		/// Number of chips the last UpdatePathfindChips produced. It is passed to the compute
		/// passes and to Draw.
		/// </summary>
		[NonSerialized]
		private int chipCount;

		[NonSerialized]
		private DefaultTextureAtlas loadedIconsAtlas;

		/// <summary>
		/// Atlas rectangle per IconType ordinal. It is filled in DoStart only when the icons atlas
		/// loads.
		/// </summary>
		[NonSerialized]
		private Vector4[] iconTypeToTexcoords;

		/// <summary>
		/// Fade state sent to shaders as _FadeInOut. A w of 0 targets a shown path and a w of 1 a
		/// hidden one.
		/// </summary>
		[NonSerialized]
		private Vector4 fadeInOutShaderValues = Vector4.zero;

		/// <summary>
		/// Element type of the chip buffer. Its field order and sizes form the structured-buffer
		/// layout the shaders read, so they must change together. The static codes are the ChipType
		/// values, and DefaultValue uses SimpleDot.
		/// </summary>
		private struct PathFindChipInfo {
			public Vector3 Position;
			public Vector2 StartEndWidth;
			public int TurnIndex;
			public int ChipType;
			public uint Flags;
			public Vector4 Texcoords;

			public Vector3 Direction;

			public static PathFindChipInfo DefaultValue() {
				PathFindChipInfo result;
				result.Position = Vector3.zero;
				result.TurnIndex = 0;
				result.Texcoords = new Vector4(0f, 0f, 1f, 1f);
				result.ChipType = SimpleDot;
				result.Flags = 0;
				result.Direction = Vector3.right;
				result.StartEndWidth = Vector2.zero;
				return result;
			}

			public static int ContinuousPathStart = 1;
			public static int ContinuousPathEnd = 2;
			public static int SimpleDot = 4;
			public static int TurnIndicator = 5;
			public static int Icon = 6;
			public static int Nothing = 7;			
		}

		/// <summary>
		/// GPU form of PathfindVisualInfo. The bools are widened to uint, and the icon is resolved
		/// to atlas texcoords. Field order and sizes must match the shader struct.
		/// </summary>
		private struct PathfindVisualInfoGpuType {
      		public Vector3 Position;
      		public int TurnToReach;
      		public uint ShowTurnIndex;
      		public uint IconInfo;
      		public uint LineStyle;
			public uint SecondLineStyle;
			public float SecondLineAbscissa;
			public int SecondeLineTurnToReach;
			public Vector4 IconTexcoords;
      		public float Cost;

			public PathfindVisualInfoGpuType(ref PathfindVisualInfo visualInfo, Vector4[] iconTypeToTexcoords) {
				this.Position = visualInfo.Position;
				this.TurnToReach = visualInfo.TurnToReach;
				this.ShowTurnIndex = (uint) (visualInfo.ShowTurnIndex ? 1 : 0);
				this.LineStyle = (uint) visualInfo.LineStyle;
				this.SecondLineStyle = (uint) visualInfo.SecondLineStyle;
				this.SecondLineAbscissa = visualInfo.SecondLineAbscissa;
				this.SecondeLineTurnToReach = visualInfo.SecondLineTurnToReach;
				// Indexes the lookup table by IconType ordinal, so the table must hold an entry
				// for every enum value.
				this.IconTexcoords = iconTypeToTexcoords[(int) visualInfo.IconType];
				this.Cost = visualInfo.Cost;
				this.IconInfo = 0;
				// Bit 0 marks that an icon is present and bit 1 that it sits on the line. Example:
				// Embark with IconOnLine gives 3, and None with IconOnLine gives 2.
				this.IconInfo |= (uint) (visualInfo.IconType != IconType.None ? 1 : 0);
				this.IconInfo |= (uint) (visualInfo.IconOnLine ? 0x2 : 0);
			}

    		/// <summary>
    		/// Fills the buffer before the first upload. SecondLineAbscissa is 1, as every CPU-side
    		/// writer defaults it.
    		/// </summary>
    		public static PathfindVisualInfoGpuType DefaultValue
      		{
        		get {
					PathfindVisualInfoGpuType result;
			  		result.Position = Vector3.zero;
			  		result.TurnToReach = 0;
			  		result.ShowTurnIndex = 0;
			  		result.IconInfo = 0;
			  		result.LineStyle = 0;
			  		result.SecondLineStyle = 0;
			  		result.SecondLineAbscissa = 1f;
			  		result.SecondeLineTurnToReach = 0;
			  		result.IconTexcoords = Vector4.zero;
			  		result.Cost = 0f;
			  		return result;
        		}
      		}
    	}
		
		/// <summary>
		/// Coroutine that yields each frame until a stage is ready, in order: the two settings
		/// assets, the render outputs, the icon atlas, the render services and compute passes, and
		/// then shader strings and buffers. The pre-cull event is registered only after the buffers
		/// exist, because OnPreCullEvent uses them unguarded.
		/// </summary>
		public override IEnumerator DoStart() {
			this.OnPresentationControllerStarting();

			// LoadAsset returns null until the asset is available. The loop retries on the next
			// frame instead of failing.
			while (this.pathfindRenderingSettingsLoaded == null) {
				this.pathfindRenderingSettingsLoaded = AssetDatabase.LoadAsset<PathfindRenderingSettings>(this.pathfindRenderingSettings);
				if (this.pathfindRenderingSettingsLoaded == null)
					yield return null;
			}

			while (this.technicalSettingsLoaded == null) {
				this.technicalSettingsLoaded = AssetDatabase.LoadAsset<PathfindRenderingTechnicalSettings>(TechnicalSettings);
				if (this.technicalSettingsLoaded == null)
					yield return null;
			}

			this.materialPropertyBlock = new MaterialPropertyBlock();

			int renderCount = this.renderOutputs != null ? this.renderOutputs.Length : 0;
			for (int renderIndex = 0; renderIndex < renderCount; ++renderIndex) {
				// Each output's Load is retried every frame until it returns true.
				while (!this.renderOutputs[renderIndex].Load(this.name, this.pathfindRenderingSettingsLoaded))
					yield return null;
			}

			if (this.iconsAtlas.IsNull) {
				Diagnostics.LogError("In " + this.name + " please define IconsAtlas");
			} else {
				this.loadedIconsAtlas = AssetDatabase.LoadAsset<DefaultTextureAtlas>(this.iconsAtlas);
				if (this.loadedIconsAtlas == null) {
				Diagnostics.LogError("In " + this.name + " unable to load IconsAtlas " + this.iconsAtlas.ToString());
				} else {
					// Enum.GetNames returns names in value order, so localIndex equals the
					// IconType ordinal. None, at index 0, gets the full 0..1 rectangle and is not
					// looked up.
					var iconTypes = Enum.GetNames(typeof(IconType));
					int iconIndexCount = iconTypes.Length;
					this.iconTypeToTexcoords = new Vector4[iconIndexCount];
					this.iconTypeToTexcoords[0] = new Vector4(0f,0f,1f,1f);
	
					for (int localIndex = 1; localIndex < iconIndexCount; ++localIndex) { 
						int index = this.loadedIconsAtlas.ShortPathToIndex(iconTypes[localIndex]);
						if (index >= 0) {
							this.iconTypeToTexcoords[localIndex] = this.loadedIconsAtlas.GetElementData(index);
						} else { 
							// A missing atlas entry gets a zero rectangle and an error log, and
							// loading continues.
							this.iconTypeToTexcoords[localIndex] = Vector4.zero;
							Diagnostics.LogError("In " + this.name + " missing Entry " + iconTypes[localIndex] + " in " + this.loadedIconsAtlas.name);
						}
					}	
				}
			}

			bool isResolved = false;
			// Fetches every service not yet found and waits until each reports
			// DependenciesResolved and both compute passes are valid. While waiting it logs on
			// frames 100, 200 and so on.
			for (int resolveFrame = 0; !isResolved; ++resolveFrame) {
				// Retrieve dependencies
				this.fogOfWarRenderer = this.fogOfWarRenderer ?? RenderContextAccess.GetInstance<Cyrotor.Mercury.Terrain.FogOfWarRenderer>(this.renderContext);
				this.constHexBufferProvider = this.constHexBufferProvider ?? RenderContextAccess.GetInstance<ConstHexBufferProvider>(this.renderContext);
				this.cameraGraphicService = this.cameraGraphicService ?? RenderContextAccess.GetInstance<CameraGraphicService>(this.renderContext);
				this.renderFeatureProvider = this.renderFeatureProvider ?? RenderContextAccess.GetInstance<RenderFeatureProvider>(this.renderContext);
				bool fogOfWarRendererResolved = this.fogOfWarRenderer != null && this.fogOfWarRenderer.DependenciesResolved();
				bool constHexBufferResolved = this.constHexBufferProvider != null && this.constHexBufferProvider.DependenciesResolved();
				bool cameraGraphicServiceResolved = this.cameraGraphicService != null && this.cameraGraphicService.DependenciesResolved();
				bool renderFeatureResolved = this.renderFeatureProvider != null && this.renderFeatureProvider.DependenciesResolved();

				bool computeShaderDependenciesResolved = true;
				// LoadIFN is called on every attempt so a compute pass that becomes loadable later
				// is picked up.
				this.technicalSettingsLoaded.PathfindChipTypePathPass.LoadIFN();
				this.technicalSettingsLoaded.PathfindChipTypeChipAndIconPass.LoadIFN();
				computeShaderDependenciesResolved = this.technicalSettingsLoaded.PathfindChipTypePathPass.IsValid && this.technicalSettingsLoaded.PathfindChipTypeChipAndIconPass.IsValid;

				isResolved = fogOfWarRendererResolved && constHexBufferResolved && cameraGraphicServiceResolved && computeShaderDependenciesResolved && renderFeatureResolved;
				
				// Wait for all dependencies resolved
				if (!isResolved) { 
					if (resolveFrame >= 100 && resolveFrame % 100 == 0) { 
						Diagnostics.Log("Unable to resolve {0} dependencies for {1} frames. fogOfWarRenderer [{2}], constHexBufferProvider [{3}], cameraGraphicService [{4}], renderFeatureProvider [{5}], technicalSettings compute shaders [{6}]", this.GetType(), resolveFrame, fogOfWarRendererResolved ? "Ok" : "NOK", constHexBufferResolved ? "Ok" : "NOK", cameraGraphicServiceResolved ? "Ok" : "NOK", renderFeatureResolved ? "Ok" : "NOK", computeShaderDependenciesResolved ? "Ok" : "NOK");
					}
					yield return null;
				}
			}
			
			// Resolve all shader strings
			ShaderStrings.Load();
			PathfindRenderingSettings.ShaderStrings.Load();

			int visualCount = this.PathFindVisualInfos.Length;
			// Sized from the visual-info array, so there is one GPU entry per possible path entry.
			this.pathfindVisualInfoBuffer = new ReadWriteBuffer1D<PathfindVisualInfoGpuType>($"{this.GetType()}.pathfindVisualInfos", visualCount, PathfindVisualInfoGpuType.DefaultValue, ReadWriteBuffer1DOption.DoubleBuffered);
			this.pathfindVisualInfoBuffer.Create(true);

			// Capacity is entries * (PathSubdivision + 2). Example: a subdivision of 4 gives 1024
			// * 6 = 6144 chips.
			int maxChipCount = this.PathFindVisualInfos.Length * this.SubChipCount;
			this.pathfindChipInfoBuffer = new ReadWriteBuffer1D<PathFindChipInfo>($"{this.GetType()}.pathfindChipInfoBuffer", maxChipCount, PathFindChipInfo.DefaultValue(), ReadWriteBuffer1DOption.AsynchronousReadback);
			this.pathfindChipInfoBuffer.Create(true);

			// Stored so OnPreCullEvent can detect settings edits and rebuild the chip buffer.
			this.pathfindRenderingSettingsRevisionIndex = this.pathfindRenderingSettingsLoaded.RevisionIndex;

			this.cameraGraphicService.RegisterPreCullEvent(OnPreCullEvent, this.preCullPriority, this);

			this.gpuProfilerId = GPUProfiler.SampleClassId(this.GetType().ToString(), this);

			// The controller is published to Presentation only after its resources exist.
			Presentation.PresentationPathfindRenderingController = this;

			this.OnPresentationControllerStarted();

			// The snapshot may arrive after startup. Zone-of-control refreshes begin only once it
			// exists and the handler is subscribed.
			while (Snapshots.ZoneOfControlSnapshot == null) { 
				yield return null;
			}
			Mercury.Interop.Snapshots.ZoneOfControlSnapshot.PresentationDataChanged += this.ZoneOfControlSnapshot_PresentationDataChanged;
		
		}

		/// <summary>
		/// Unsubscribes and unpublishes first, then unregisters the pre-cull handler, before the
		/// resources it uses are released.
		/// </summary>
		public override IEnumerator DoShutdown() {
			Mercury.Interop.Snapshots.ZoneOfControlSnapshot.PresentationDataChanged -= this.ZoneOfControlSnapshot_PresentationDataChanged;
			Presentation.PresentationPathfindRenderingController = null;

			this.OnPresentationControllerShutdown();

			if (this.cameraGraphicService != null) {
				this.cameraGraphicService.UnregisterPreCullEvent(this.OnPreCullEvent, this);
			}

			this.constHexBufferProvider = null;
			this.cameraGraphicService = null;
			this.renderFeatureProvider = null;
			this.fogOfWarRenderer = null;
			this.pathfindRenderingSettingsLoaded = null;
			this.showingPath = false;
			this.loadedIconsAtlas = null;

			this.gpuProfilerId = 0;

			// Also called from OnDestroy. It nulls everything it releases, so the second call
			// finds nothing left to free.
			this.CleanupGraphicResources();

			yield break;
		}

		/// <summary>
		/// Chips per visual entry. It reads the loaded settings, so it is only valid after DoStart
		/// has loaded them.
		/// </summary>
		private int SubChipCount { get { return (this.pathfindRenderingSettingsLoaded.PathSubdivision + 2); } }

		/// <summary>
		/// Entity whose path is shown. UpdatePathfindChips reads its pawn barycenter and path
		/// progress.
		/// </summary>
		[NonSerialized]
		private PresentationUnitHolder sourceEntity;

		/// <summary>
		/// Rebuilds a battle unit's own path from CurrentPathIndex on, or a single entry at the
		/// unit when it has no path. It then appends the target when it differs from the path's end
		/// and refreshes the zone-of-control feedbacks. It doesn't change the fade, so visibility
		/// stays as it was.
		/// </summary>
		public void FillVisualPathForRestore(PresentationBattleUnit battleUnit, int targetTileIndex, Mercury.Simulation.PathfindType pathfindType) { 
			this.Reset();
			this.previewPath = true;
			this.sourceEntity = battleUnit;

			int lastStepTileIndex = -1;
			if (battleUnit.Path.StepCount > 0) {
				int count = battleUnit.Path.StepCount - battleUnit.CurrentPathIndex;
				this.FillVisualPath(ref battleUnit.Path, battleUnit.CurrentPathIndex, count);
				lastStepTileIndex = battleUnit.Path.Steps[battleUnit.Path.StepCount - 1].TileIndex;
			} else {
				this.PathFindVisualInfos[this.VisualInfoCount] = new PathfindVisualInfo(battleUnit.WorldPosition.ToHexagonOffsetCoords(), this.WorldPositionInUnityWorld(battleUnit.WorldPosition), 0, false, IconType.None, LineStyleFlags.Straight, LineStyleFlags.None, 1f, 0, 0);
				this.VisualInfoCount++;
			}

			if (targetTileIndex != -1 && targetTileIndex != lastStepTileIndex) {
				this.PathFindVisualInfos[this.VisualInfoCount] = new PathfindVisualInfo(WorldPosition.GetHexagonOffsetFromTileIndex(targetTileIndex), this.WorldPositionInUnityWorld(targetTileIndex), 0, false, IconType.None, LineStyleFlags.Straight, LineStyleFlags.None, 1f, 0, 0);
				this.VisualInfoCount++;				
			}

			this.UpdateZoneOfControlFeedback(battleUnit.TileIndex, ref battleUnit.Path, pathfindType);
		}	

		/// <summary>
		/// Previews a new path from where the unit will be. A battle unit with a pending path shows
		/// its remaining steps except the last. That last tile becomes the start entry of the new
		/// path. Example: StepCount 5 and CurrentPathIndex 2 draw steps 2 and 3, and then start at
		/// step 4's tile. An empty new path only clears the feedbacks.
		/// </summary>
		public void FillVisualPathForPreview(PresentationUnitHolder sourceEntity, ref AStarResults path, PathfindType pathfindType) {
			this.Reset();
			this.sourceEntity = sourceEntity;
			WorldPosition startPosition = sourceEntity.WorldPosition;

			var battleUnit = sourceEntity as PresentationBattleUnit;
			if (battleUnit && battleUnit.Path.StepCount > 0) {
				int count = battleUnit.Path.StepCount - battleUnit.CurrentPathIndex - 1;
				this.FillVisualPath(ref battleUnit.Path, battleUnit.CurrentPathIndex, count);
				int targetTileIndex = battleUnit.Path.Steps[battleUnit.Path.StepCount - 1].TileIndex;
				startPosition = new WorldPosition(targetTileIndex);
			}

			this.previewPath = true;
			if (path.StepCount > 0) {
				this.PathFindVisualInfos[this.VisualInfoCount] = new PathfindVisualInfo(startPosition.ToHexagonOffsetCoords(), this.WorldPositionInUnityWorld(startPosition), 0, false, IconType.None, LineStyleFlags.Straight, LineStyleFlags.None, 1f, 0, 0);
				this.VisualInfoCount++;
				this.AddToVisualPath(ref path);
				this.UpdateZoneOfControlFeedback(startPosition.ToTileIndex(), ref path, pathfindType);
			} else {
				this.ClearZoneOfControlFeedback();
				this.ClearLineOfSightBlockerFeedback();
			}
		}

		/// <summary>
		/// Shows a path being walked. There is no start entry and previewPath is false, so
		/// UpdatePathfindChips trims the path as the unit advances.
		/// </summary>
		public void FillVisualPathForPresentationUnitMove(PresentationUnitHolder sourceEntity, ref AStarResults path, PathfindType pathfindType) { 
			this.Reset();
			this.sourceEntity = sourceEntity;

			this.previewPath = false;
			if (path.StepCount > 0) {
				this.AddToVisualPath(ref path);
				this.UpdateZoneOfControlFeedback(sourceEntity.TileIndex, ref path, pathfindType);
			} else {
				this.ClearZoneOfControlFeedback();
				this.ClearLineOfSightBlockerFeedback();
			}
		}

		/// <summary>
		/// Resets the entries and progress but leaves feedbacks, the fade and the render outputs
		/// untouched.
		/// </summary>
		public void Reset() {
			this.VisualInfoCount = 0;
			this.distancePercent = 0;
			this.pathIndex = 0;
			this.sourceEntity = null;
			this.previewPath = true;
		}

		/// <summary>
		/// Adds a start entry at the entity on the first call, then appends position, dropping it
		/// silently once the array is full. The path fades in once two or more entries exist and is
		/// hidden immediately otherwise.
		/// </summary>
		public void AddVisualPathStep(PresentationUnitHolder sourceEntity, WorldPosition position) {
			if (this.VisualInfoCount == 0) {
				this.sourceEntity = sourceEntity;
				WorldPosition startPosition = sourceEntity.WorldPosition;
				this.PathFindVisualInfos[this.VisualInfoCount] = new PathfindVisualInfo(startPosition.ToHexagonOffsetCoords(), this.WorldPositionInUnityWorld(startPosition), 0, false, IconType.None, LineStyleFlags.Straight, LineStyleFlags.None, 1f, 0, 0);
				this.VisualInfoCount++;
			}
			if (this.VisualInfoCount < this.PathFindVisualInfos.Length) {
				this.PathFindVisualInfos[this.VisualInfoCount] = new PathfindVisualInfo(position.ToHexagonOffsetCoords(), this.WorldPositionInUnityWorld(position), 0, false, IconType.None, LineStyleFlags.Straight, LineStyleFlags.None, 1f, 0, 0);
				this.VisualInfoCount++;
			}
			bool showPath = this.VisualInfoCount > 1;
			this.FadeInOut(showPath, !showPath); 
		}

		/// <summary>
		/// Uploads the visual entries and runs the path pass and then the chip-and-icon pass, both
		/// writing into the chip buffer. Preview mode pins entry 0 to the pawn barycenter. Move
		/// mode finds the segment the unit is on and drops the entries behind it. When the source
		/// entity or its positions are missing, move mode hides the path immediately and returns
		/// early.
		/// </summary>
		private void UpdatePathfindChips() {
			// Clamped so no more entries are uploaded than the GPU buffer holds.
			int maxVisualInfo = Math.Min(this.pathfindVisualInfoBuffer.Size, this.VisualInfoCount);

			if (this.previewPath) {
				if ((this.sourceEntity != null) && (this.sourceEntity.PresentationUnit != null)) {
					this.pathIndex = 0;
					this.sourceEntity.PresentationUnit.GetPawnBarycenter(out Vector3 barycenter, out Vector3 POILocal, out Vector3 POIWorld, out bool hasPOI);
					this.PathFindVisualInfos[0].Position = barycenter;
				} else {
					// With no unit to pin entry 0 to, the start entry is skipped.
					this.pathIndex = 1;
				}

				for (int i = 0; i < maxVisualInfo; ++i) {
					ref PathfindVisualInfo visualInfo = ref this.PathFindVisualInfos[i];
					this.pathfindVisualInfoBuffer.WriteContent[i] = new PathfindVisualInfoGpuType(ref visualInfo, this.iconTypeToTexcoords);
				}
			} else {
				if ((this.sourceEntity == null) || (this.sourceEntity.PresentationUnit == null)) {
					this.FadeInOut(false, true);
					return;
				}

				WorldPosition nextPos = (this.sourceEntity != null) ? this.sourceEntity.PresentationUnit.NextWorldPositionOnPath : WorldPosition.Invalid;
				WorldPosition prevPos = (this.sourceEntity != null) ? this.sourceEntity.PresentationUnit.WorldPositionOnPath : WorldPosition.Invalid;
			
				if ((this.sourceEntity != null) &&
				    (!nextPos.IsWorldPositionValid() || !prevPos.IsWorldPositionValid())) {
					this.FadeInOut(false, true);
					return;
				}
				
				OffsetCoords nextPosHex = nextPos.ToHexagonOffsetCoords();
				OffsetCoords prevPosHex = prevPos.ToHexagonOffsetCoords();

				for (int i = 0; i < maxVisualInfo; ++i) {
					ref PathfindVisualInfo visualInfo = ref this.PathFindVisualInfos[i];
					// Clears the icon of the entry at the pathIndex from the previous call. The
					// write goes into the CPU array, so the icon stays cleared on later updates.
					if (i == this.pathIndex)
					{
						visualInfo.IconType = IconType.None;
					}
					this.pathfindVisualInfoBuffer.WriteContent[i] = new PathfindVisualInfoGpuType(ref visualInfo, this.iconTypeToTexcoords);
				}

				this.distancePercent = 0f;
				this.pathIndex = 0;

				// Matches the unit's previous and next tiles against consecutive entries. Example:
				// on entries A, B, C with the unit between B and C at 0.4, pathIndex is 1 and
				// distancePercent is 0.4; above 0.99 it becomes 2 and 0. With no match, both stay
				// 0.
				for (int i = 0; (i < maxVisualInfo - 1); ++i) {
					ref PathfindVisualInfo currentPathFindVisualInfo = ref this.PathFindVisualInfos[i];
					ref PathfindVisualInfo nextPathFindVisualInfo = ref this.PathFindVisualInfos[i + 1];
					if ((currentPathFindVisualInfo.OffsetCoords == prevPosHex) && (nextPathFindVisualInfo.OffsetCoords == nextPosHex)) {
						this.distancePercent = (this.sourceEntity != null) ? this.sourceEntity.PresentationUnit.PathStepPercent : 0f;
						if (this.distancePercent > 0.99f) {
							this.pathIndex = i + 1;
							this.distancePercent = 0f;
							break;
						} else {
							this.pathIndex = i;
							break;
						}
					}
				}
			}

			this.pathfindVisualInfoBuffer.Apply();

			// Each drawn entry contributes 2 chips and each segment PathSubdivision more. Example:
			// 5 entries from pathIndex 0 with a subdivision of 4 give 4 * 4 + 5 * 2 = 26, within
			// the 5 * 6 = 30 capacity.
			int count = maxVisualInfo - this.pathIndex;
			this.chipCount = ((count - 1) * this.pathfindRenderingSettingsLoaded.PathSubdivision) + (count * 2);

			if (!this.technicalSettingsLoaded.PathfindChipTypePathPass.IsValid) {
				Diagnostics.LogWarning("Invalid PathfindChipTypePathPass compute shader material, pathfind won't be rendered");
				this.chipCount = 0;
				return;
			}

			this.technicalSettingsLoaded.PathfindChipTypePathPass.SetFrontBuffer(ShaderStrings.PathFindVisualInfoBuffer, this.pathfindVisualInfoBuffer, ComputeShaderMaterial.SetUniformOptions.DoubleBuffered);
			this.technicalSettingsLoaded.PathfindChipTypePathPass.SetInt(ShaderStrings.VisualInfoCount, this.VisualInfoCount);
			this.technicalSettingsLoaded.PathfindChipTypePathPass.SetInt(ShaderStrings.PathIndex, this.pathIndex);
			this.technicalSettingsLoaded.PathfindChipTypePathPass.SetFloat(ShaderStrings.DistancePercent, this.distancePercent);
			this.technicalSettingsLoaded.PathfindChipTypePathPass.SetFrontBuffer(ShaderStrings.PathFindChipInfoBuffer, this.pathfindChipInfoBuffer);
			this.technicalSettingsLoaded.PathfindChipTypePathPass.SetInt(ShaderStrings.PathFindChipCount, this.chipCount);
			this.technicalSettingsLoaded.PathfindChipTypePathPass.SetInt(ShaderStrings.PathFindSubChipCount, this.SubChipCount);
			
			this.pathfindRenderingSettingsLoaded.AddDataToComputeShaderMaterial(ref this.technicalSettingsLoaded.PathfindChipTypePathPass);

			// The path pass runs on a grid of entries by max(2, PathSubdivision). Example: a
			// subdivision of 1 still uses 2 columns.
			int subChipCount = Math.Max(2, this.pathfindRenderingSettingsLoaded.PathSubdivision);
			this.technicalSettingsLoaded.PathfindChipTypePathPass.DispatchGrid(count, subChipCount);

			// ChipAndIcon Pass
			if (!this.technicalSettingsLoaded.PathfindChipTypeChipAndIconPass.IsValid) {
				Diagnostics.LogWarning("Invalid PathfindChipTypeChipAndIconPass compute shader material, pathfind won't be rendered");
				this.chipCount = 0;
				return;
			}

			this.technicalSettingsLoaded.PathfindChipTypeChipAndIconPass.SetFrontBuffer(ShaderStrings.PathFindVisualInfoBuffer, this.pathfindVisualInfoBuffer, ComputeShaderMaterial.SetUniformOptions.DoubleBuffered);
			this.technicalSettingsLoaded.PathfindChipTypeChipAndIconPass.SetInt(ShaderStrings.VisualInfoCount, this.VisualInfoCount);
			this.technicalSettingsLoaded.PathfindChipTypeChipAndIconPass.SetFloat(ShaderStrings.DistancePercent, this.distancePercent);
			this.technicalSettingsLoaded.PathfindChipTypeChipAndIconPass.SetInt(ShaderStrings.PathIndex, this.pathIndex);
			this.technicalSettingsLoaded.PathfindChipTypeChipAndIconPass.SetFrontBuffer(ShaderStrings.PathFindChipInfoBuffer, this.pathfindChipInfoBuffer);
			this.technicalSettingsLoaded.PathfindChipTypeChipAndIconPass.SetInt(ShaderStrings.PathFindChipCount, this.chipCount);
			this.technicalSettingsLoaded.PathfindChipTypeChipAndIconPass.SetInt(ShaderStrings.PathFindSubChipCount, this.SubChipCount);

			this.pathfindRenderingSettingsLoaded.AddDataToComputeShaderMaterial(ref this.technicalSettingsLoaded.PathfindChipTypeChipAndIconPass);

			// The second pass runs one dispatch column per drawn entry, after the path pass has
			// written the same chip buffer.
			this.technicalSettingsLoaded.PathfindChipTypeChipAndIconPass.DispatchGrid(count);
		}

		/// <summary>
		/// Computes the fade value reached so far, then starts a new fade from it toward the new
		/// target. Example: a fade from 1 to 0 over 0.5 s started at t = 10 and called at t = 10.25
		/// restarts from 0.5. With immediate set, it restarts from the old target.
		/// </summary>
		private void FadeInOut(bool fadeIn, bool immediate = false) {
			// x = Start time
			// y = Start value
			// z = End time
			// w = End value

			float endValue = fadeIn ? 0f : 1f;
			float time = UnityEngine.Time.time;
			float interpolant = (this.fadeInOutShaderValues.z == this.fadeInOutShaderValues.x) | immediate ? 1f : UnityEngine.Mathf.Clamp01(time - this.fadeInOutShaderValues.x) / (this.fadeInOutShaderValues.z - this.fadeInOutShaderValues.x);
			this.fadeInOutShaderValues.y = UnityEngine.Mathf.Lerp(this.fadeInOutShaderValues.y, this.fadeInOutShaderValues.w, interpolant);
			this.fadeInOutShaderValues.w = endValue;
			this.fadeInOutShaderValues.x = time;
			this.fadeInOutShaderValues.z = time + this.pathfindRenderingSettingsLoaded.FadeInOutDuration;

			// A fade-out leaves showingPath set, so drawing continues until OnPreCullEvent sees
			// the fade end. Only an immediate fade-out hides the outputs here.
			this.showingPath |= fadeIn;
			if (!fadeIn && immediate) { 
				this.HideRenderOutputs();
			}
		}

		private void CleanupGraphicResources() {
	  		if (this.materialPropertyBlock != null) {
				this.materialPropertyBlock.Clear();
	  		}
	  		this.materialPropertyBlock = null;

	  		int renderCount = this.renderOutputs != null ? this.renderOutputs.Length : 0;
	  		for (int renderOutputIndex = 0; renderOutputIndex < renderCount; ++renderOutputIndex) {
		  		this.renderOutputs[renderOutputIndex].Unload();
			}

	  		if (this.pathfindVisualInfoBuffer != null) {
				this.pathfindVisualInfoBuffer.Release();
	  		}
	  		this.pathfindVisualInfoBuffer = null;
		  
	  		if (this.pathfindChipInfoBuffer != null) {
				this.pathfindChipInfoBuffer.Release();
	  		}
	  		this.pathfindChipInfoBuffer = null;
		}

		[NonSerialized]
		private ushort gpuProfilerId = 0;

		[NonSerialized]
		private int pathfindRenderingSettingsRevisionIndex;

		/// <summary>
		/// When the settings revision changes, the chip buffer is recreated if SubChipCount changed
		/// and the path is rebuilt. While the path shows, it rebuilds the chips, binds the chip
		/// buffer, fade, fog-of-war, hex and settings data to the shared property block, and draws
		/// every output.
		/// </summary>
		private void OnPreCullEvent(Camera camera) {
			if (this.pathfindRenderingSettingsRevisionIndex != this.pathfindRenderingSettingsLoaded.RevisionIndex) {
				int maxChipCount = this.PathFindVisualInfos.Length * this.SubChipCount;
				if (this.pathfindChipInfoBuffer.Size != maxChipCount) {
					this.pathfindChipInfoBuffer.Release();
					this.pathfindChipInfoBuffer = new ReadWriteBuffer1D<PathFindChipInfo>($"{this.GetType()}.pathfindChipInfoBuffer", maxChipCount, PathFindChipInfo.DefaultValue(), ReadWriteBuffer1DOption.AsynchronousReadback);
					this.pathfindChipInfoBuffer.Create(true);
				}
				this.pathfindRenderingSettingsRevisionIndex = this.pathfindRenderingSettingsLoaded.RevisionIndex;
				UpdateVisualPath();
			}

			if (this.showingPath) {
				// The fade-out is complete once its end time has passed with a target of 1. The
				// outputs are emptied and showingPath is cleared.
				if (Time.time >= this.fadeInOutShaderValues.z && this.fadeInOutShaderValues.w >= 1f) {
					this.HideRenderOutputs();
					return;
				}

				// With no source entity, the chip buffer and chipCount from the last update are
				// drawn unchanged.
				if (this.sourceEntity != null) {
					this.UpdateVisualPath();				
				}

				this.pathfindChipInfoBuffer.AddToMaterialPropertyBlock(ShaderStrings.PathFindChipInfoBuffer, this.materialPropertyBlock);
				this.materialPropertyBlock.SetInt(ShaderStrings.PathFindChipCount, this.chipCount);
				this.materialPropertyBlock.SetInt(ShaderStrings.PathFindSubChipCount, this.SubChipCount);
				this.materialPropertyBlock.SetVector(ShaderStrings.FadeInOut.MaterialId, this.fadeInOutShaderValues);

				this.fogOfWarRenderer.AddDataToMaterialPropertyBlock(this.materialPropertyBlock);
				this.constHexBufferProvider.AddDataToMaterialPropertyBlock(this.materialPropertyBlock);
	
				this.pathfindRenderingSettingsLoaded.AddDataToMaterialPropertyBlock(this.renderFeatureProvider, this.materialPropertyBlock);

				int renderCount = this.renderOutputs != null ? this.renderOutputs.Length : 0;
				for (int renderOutputIndex = 0; renderOutputIndex < renderCount; ++renderOutputIndex) {
					this.renderOutputs[renderOutputIndex].Draw(this.chipCount, this.materialPropertyBlock, this.pathfindRenderingSettingsLoaded);
				}
			}
		}

		/// <summary>
		/// Empties every output's command buffer and clears showingPath, so nothing is drawn until
		/// the next fade-in.
		/// </summary>
		private void HideRenderOutputs() {
			int renderCount = this.renderOutputs != null ? this.renderOutputs.Length : 0;
			for (int renderOutputIndex = 0; renderOutputIndex < renderCount; ++renderOutputIndex) {
				this.renderOutputs[renderOutputIndex].Hide();
			}

			this.showingPath = false;					
		}

		protected void OnDestroy() {
			this.CleanupGraphicResources();
		}
		/// <summary>
		/// Property names shared with the shaders and compute passes. Load resolves them and must
		/// run before any SetInt or SetBuffer call uses them.
		/// </summary>
		private static class ShaderStrings {
			public static void Load() {
				PathFindVisualInfoBuffer.Load();
				VisualInfoCount.Load();
				PathIndex.Load();
				DistancePercent.Load();
				PathFindChipInfoBuffer.Load();
				PathFindChipCount.Load();
				PathFindSubChipCount.Load();
				FadeInOut.Load();
			}

			public static ShaderString PathFindVisualInfoBuffer = "_PathFindVisualInfoBuffer";
			public static ShaderString VisualInfoCount = "_VisualInfoCount";	
			public static ShaderString PathIndex = "_PathIndex";
			public static ShaderString DistancePercent = "_DistancePercent";
			public static ShaderString PathFindChipInfoBuffer = "_PathFindChipInfoBuffer";
			public static ShaderString PathFindChipCount = "_PathFindChipCount";
			public static ShaderString PathFindSubChipCount = "_PathFindSubChipCount";
			public static ShaderString FadeInOut = "_FadeInOut";
		}

		/// <summary>
		/// Appends every step of path after any existing entries. The path fades in when two or
		/// more entries result and hides immediately otherwise.
		/// </summary>
		private void AddToVisualPath(ref AStarResults path) {
			this.FillVisualPath(ref path, 0, path.StepCount);
			bool showPath = this.VisualInfoCount > 1;
			this.FadeInOut(showPath, !showPath); 
		}

		/// <summary>
		/// Turns A* steps into visual entries from startIndex on. A step that is blocked or not
		/// walkable gets a ForbiddenMove icon, and it and every later step get the fixed turn value
		/// 10 with no turn index and no transition icons. Transition flags choose curved arrows
		/// with icons, a ChangeBattleRound flag on the path's last step forces ForbiddenMove, and
		/// zone of control adds an icon only when no other icon was chosen.
		/// </summary>
		private void FillVisualPath(ref AStarResults path, int startIndex, int stepCount) { 
			bool showIconsAfterBlockedStep = false;
			for (int i = startIndex; i < startIndex + stepCount; ++i) {
				ref AstarStep step = ref path.Steps[i];

				int turnNumber;
				bool showTurnIndex;
				bool isFirstMovementStep = false;
				IconType iconType = IconType.None;
				LineStyleFlags lineStyle = LineStyleFlags.Straight;

				if (showIconsAfterBlockedStep) {
					turnNumber = 10;
					showTurnIndex = false;
					lineStyle = LineStyleFlags.Straight;
				} else {
					turnNumber = step.Turn;
					// The turn index shows on the last step of each turn. Example: turns 1, 1, 2,
					// 2 show it on the second and fourth steps. Steps with turn 0 never show it.
					showTurnIndex = (turnNumber > 0) && (i + 1 == path.StepCount || path.Steps[i + 1].Turn > turnNumber);

					bool isLastMovementStepBeforeTransition = (step.Transition & PathfindTransition.Blocked) != 0;
					bool isNotWalkableTile = (step.TileFlags & TileFlags.Walkable) == 0;
					if (isLastMovementStepBeforeTransition || isNotWalkableTile) {
						showIconsAfterBlockedStep = true;
						turnNumber = 10;
						showTurnIndex = false;
						lineStyle = LineStyleFlags.Straight;
						iconType = IconType.ForbiddenMove;
						isFirstMovementStep = true;

						// The marked entry is VisualInfoCount - 1, so it is marked only when an
						// earlier entry exists.
						if (i > 0 && this.VisualInfoCount > 0) {
							// Marks the entry before the blocked step so the turn reached there is
							// shown.
							this.PathFindVisualInfos[this.VisualInfoCount - 1].ShowTurnIndex = true;
						}
					} else { 
						// Later checks overwrite earlier ones, so a step with several transitions
						// shows Debark before Embark, Embark before EnterRiver, and EnterRiver
						// before ClimbWall.
						if ((step.Transition & PathfindTransition.ClimbWall) != 0) { 
							lineStyle = LineStyleFlags.Curved | LineStyleFlags.Arrow;
							iconType = IconType.ClimbWall;
						}
						if ((step.Transition & PathfindTransition.EnterRiver) != 0) {						
							lineStyle = LineStyleFlags.Curved | LineStyleFlags.Arrow;
							iconType = IconType.EnterRiver;
						}
						if ((step.Transition & PathfindTransition.Embark) != 0) {						
							lineStyle = LineStyleFlags.Curved | LineStyleFlags.Arrow;
							iconType = IconType.Embark;
						}						
						if ((step.Transition & PathfindTransition.Debark) != 0) {						
							lineStyle = LineStyleFlags.Curved | LineStyleFlags.Arrow;
							iconType = IconType.Debark;
						}					
					}
				}

				// This checks the last step of the whole path, not of the range being filled.
				if (i == path.StepCount - 1 && (step.Transition & PathfindTransition.ChangeBattleRound) != 0) { 
					iconType = IconType.ForbiddenMove;
					isFirstMovementStep = true;
				}

				if (iconType == IconType.None && (step.Transition & PathfindTransition.ZoneOfControlAll) != 0) { 
					iconType = IconType.ZoneOfControl;
					isFirstMovementStep = true;
				}

				// isFirstMovementStep becomes IconOnLine, and no second line style is used for
				// path steps.
				this.PathFindVisualInfos[this.VisualInfoCount] = new PathfindVisualInfo(Mercury.WorldPosition.GetHexagonOffsetFromTileIndex(step.TileIndex), this.WorldPositionInUnityWorld(step.TileIndex), turnNumber, showTurnIndex, iconType, lineStyle, LineStyleFlags.None, 1f, turnNumber, step.TransitionCost, isFirstMovementStep);
				this.VisualInfoCount++;

				// Stops once the array is full. Any steps after that are dropped.
				if (this.VisualInfoCount >= this.PathFindVisualInfos.Length) {
					break;
				}
			}
		}

		/// <summary>
		/// Raises a point to the ocean elevation when the terrain is lower, so the path never dips
		/// under the water surface.
		/// </summary>
		private Vector3 WorldPositionInUnityWorld(WorldPosition worldPosition) {
			Vector3 position = Presentation.PresentationWorldController.GetWorldPositionInUnityWorld(worldPosition, true);
			position.y = Mathf.Max(position.y, TerrainHexagonMath.OceanElevation);
			return position;
		}

		private Vector3 WorldPositionInUnityWorld(int tileIndex) {
			Vector3 position = Presentation.PresentationWorldController.GetWorldPositionInUnityWorld(tileIndex, true);
			position.y = Mathf.Max(position.y, TerrainHexagonMath.OceanElevation);
			return position;
		}

		/// <summary>
		/// Rebuilds the chips, then hides the path when it has only two entries less than half a
		/// tile apart, such as a unit already standing on its target. HidePath also clears the tile
		/// feedbacks.
		/// </summary>
		public void UpdateVisualPath() {
			this.UpdatePathfindChips();

			// Hide it if it is just the Path connector
			if (this.VisualInfoCount == 2 &&
				(Vector2.Distance(this.PathFindVisualInfos[0].Position.ToXZVector2(), this.PathFindVisualInfos[1].Position.ToXZVector2()) < TerrainHexagonMath.TerrainUniformScale * 0.5f)) {
				this.HidePath();
			}
		}

		/// <summary>
		/// Drops every entry before the first one on cutPosition, so the matching entry becomes
		/// entry 0. Example: 6 entries with a match at index 2 keep entries 2 to 5 as 0 to 3, and
		/// the count becomes 4. With no match, or a match at index 0, nothing changes.
		/// </summary>
		public void CutVisualPath(WorldPosition cutPosition) {
			int cutIndex = -1;
			int newCount = this.VisualInfoCount;
			for (int i = 0; i < this.VisualInfoCount; ++i) {
				if (this.PathFindVisualInfos[i].OffsetCoords == cutPosition.ToHexagonOffsetCoords()) {
					cutIndex = i;
					newCount -= i;
					break;
				}
			}
			if (cutIndex <= 0) {
				return;
			}
			for (int i = 0; i < newCount; ++i) {
				this.PathFindVisualInfos[i] = this.PathFindVisualInfos[i + cutIndex];
			}
			this.VisualInfoCount = newCount;
		}
		#region Private members
		/// <summary>
		/// Progress from 0 to 1 along the segment starting at pathIndex, sent to both compute
		/// passes.
		/// </summary>
		[NonSerialized]
		private float distancePercent;

		/// <summary>
		/// True for previews, where entry 0 follows the pawn. False for a path being walked, which
		/// is trimmed as the unit moves.
		/// </summary>
		[NonSerialized]
		private bool previewPath;

		#endregion

		/// <summary>
		/// Fades in only when entries exist, so an empty path never sets showingPath.
		/// </summary>
		internal void ShowPath() {
			if (this.VisualInfoCount <= 0) {
				return;
			}
			this.FadeInOut(true);
		}

		/// <summary>
		/// The fade-out is gradual: the outputs keep drawing until OnPreCullEvent sees it finish.
		/// Tile feedbacks stop at once.
		/// </summary>
		internal void HidePath() {
			this.FadeInOut(false);

			this.ClearZoneOfControlFeedback();
			this.ClearLineOfSightBlockerFeedback();
		}
		#endregion
	}
}
