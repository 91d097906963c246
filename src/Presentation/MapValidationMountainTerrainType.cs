/*
 * Checks that every hex marked as a mountain uses one of the terrain types named in
 * MountainTerrainTypes, and adds a warning report for each one that does not. Validate compares
 * terrain type names, not indices, against the names the terrain type provider returns. Each
 * Report offers one button per allowed type. Choosing a button, or calling the public Fix, runs an
 * editor command that rewrites the hex's terrain type and marks the report Fixed.
 */
using System;
using Cyrotor;
using Cyrotor.Hexagon;
using UnityEngine;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.Terrain.Edition;

namespace Cyrotor.Mercury.Presentation
{
	[CreateAssetMenu(fileName = "MapValidationMountainTerrainType", menuName = "Mercury/MapValidations/MapValidationMountainTerrainType")]
	public class MapValidationMountainTerrainType : MapValidation
	{
		/// <summary>
		/// Names of the terrain types a mountain hex may use; null is treated as an empty list.
		/// </summary>
		public string[] MountainTerrainTypes = null;

		public override void Validate(ref MapValidationContext context)
		{
			IWorldMapProvider worldMapProvider = context.WorldMapProvider;
			int mountainTerrainTypesLength = ((MountainTerrainTypes != null) ? MountainTerrainTypes.Length : 0);
			string[] terrainTypeNames = worldMapProvider.WorldMapTerrainTypeProvider.GetTerrainTypeNames();
			int width = worldMapProvider.MapWidth;
			int height = worldMapProvider.MapHeight;

			for(int row = 0; row < height; row++)
			{
				for(int column = 0; column < width; column++)
				{
					OffsetCoords offsetCoords;
					offsetCoords.Row = row;
					offsetCoords.Column = column;
					if (worldMapProvider.WorldMapMountainProvider.GetIsAMountain(offsetCoords))
					{
						int terrainTypeIndex = worldMapProvider.WorldMapTerrainTypeProvider.GetTerrainTypeIndex(offsetCoords);
						string terrainTypeName = terrainTypeNames[terrainTypeIndex];
						int mountainIndex = -1;
						// Linear search by name; mountainIndex stays -1 only when no entry
						// matches, so with a null or empty list every mountain hex is reported.
						for(int mountainIndexCandidate = 0; mountainIndexCandidate < mountainTerrainTypesLength; mountainIndexCandidate++)
						{
							if(MountainTerrainTypes[mountainIndexCandidate]== terrainTypeName)
							{
								mountainIndex = mountainIndexCandidate;
								break;
							}
						}
						if(mountainIndex == -1)
						{
							Report report = new Report(MapValidationReport.ReportLevel.Warning, offsetCoords, MountainTerrainTypes);
							context.MapValidationReports.Add(report);
						}
					}
				}
			}
		}

		public class Report : MapValidationReport
		{
			public OffsetCoords OffsetCoords;
			public string[] MountainTerrainTypes;
			public GUIContent[] MountainTerrainTypesLabels;

			public Report(MapValidationReport.ReportLevel level, OffsetCoords offsetCoords, string[] mountainTerrainTypes)
				: base(level)
			{
				this.OffsetCoords = offsetCoords;
				int mountainTerrainTypesLength = ((mountainTerrainTypes != null) ? mountainTerrainTypes.Length : 0);
				this.MountainTerrainTypes = mountainTerrainTypes;
				// One label is built per allowed type, in the same order as MountainTerrainTypes,
				// so OnGUI can map button i to name i.
				this.MountainTerrainTypesLabels = new GUIContent[mountainTerrainTypesLength];
				for (int i = 0; i < mountainTerrainTypesLength; i++)
				{
					this.MountainTerrainTypesLabels[i] = new GUIContent(mountainTerrainTypes[i]);
				}
				this.Message = "Invalid Terrain Type for Mountain at " + offsetCoords.ToString();
			}
			/// <summary>
			/// This is true only when there is at least one allowed name to fall back on, which is
			/// the same condition the public Fix tests.
			/// </summary>
			public override bool CanFix => this.MountainTerrainTypes != null && this.MountainTerrainTypes.Length > 0;

			public override void OnGUI(ref MapValidationContext context)
			{
				GUILayout.BeginHorizontal();
				FontStyle fontStyle = GUI.skin.label.fontStyle;
				GUI.skin.label.fontStyle = this.Focused ? FontStyle.Bold : fontStyle;
				GUILayout.Label(this.Message);
				int labelLength = this.MountainTerrainTypesLabels != null ? this.MountainTerrainTypesLabels.Length : 0;
				for (int i = 0; i < labelLength; i++)
				{
					if (GUILayout.Button(this.MountainTerrainTypesLabels[i]))
					{
						this.Fix(ref context, this.MountainTerrainTypes[i]);
					}
				}
				GUI.skin.label.fontStyle = fontStyle;
				GUILayout.EndHorizontal();
			}

			/// <summary>
			/// With no type chosen, the fix uses the first allowed name; if the list is empty,
			/// nothing changes.
			/// </summary>
			public override void Fix(ref MapValidationContext context)
			{
				if (this.MountainTerrainTypes != null && this.MountainTerrainTypes.Length > 0)
				{
					this.Fix(ref context, this.MountainTerrainTypes[0]);
				}
			}

			public override void Focus(ref MapValidationContext context)
			{
				AbstractMercuryCameraMover abstractMercuryCameraMover = UnityEngine.Object.FindObjectOfType<AbstractMercuryCameraMover>();
				if (abstractMercuryCameraMover != null)
				{
					var hexCenter = TerrainHexagonMath.OffsetHexToPlanePosition(this.OffsetCoords);
					Vector3 position;
					position.x = hexCenter.x;
					position.y = TerrainHexagonMath.HexElevationStepToTerrainElevation(context.WorldMapProvider.WorldMapElevationProvider.GetElevation(this.OffsetCoords));
					position.z = hexCenter.y;
					abstractMercuryCameraMover.FocusAt(position, new Vector2(0.5f, 0.5f), -1f, 1f);
				}
				this.Focused = true;
			}

			public override void ShowMapFeedback(ref MapValidationContext context)
			{
				// Unfocused or fixed reports draw nothing, so only focused open reports outline
				// their hex.
				if (!this.Focused || this.Fixed)
				{
					return;
				}

				context.TerrainDebuggingService.SetHexagonInnerBorderColor(context.DebugLayerId, this.OffsetCoords, Color.black);
				context.TerrainDebuggingService.SetHexagonInnerBorderWidth(context.DebugLayerId, this.OffsetCoords, 0.15f);
			}

			private void Fix(ref MapValidationContext context, string fixTerrainTypeName)
			{
				// If the name is not among the provider's terrain types, the index stays 0; if a
				// name appears more than once, the last matching index wins, because the loop does
				// not stop at a match.
				int fixTerrrainTypeIndex = 0;
				string[] terrainTypeNames = context.WorldMapProvider.WorldMapTerrainTypeProvider.GetTerrainTypeNames();
				int terrainTypeCount = (terrainTypeNames != null) ? terrainTypeNames.Length : 0;
				for (int terrainTypeIndex = 0; terrainTypeIndex < terrainTypeCount; terrainTypeIndex++)
				{
					string terrainTypeName = terrainTypeNames[terrainTypeIndex];
					if (terrainTypeName == fixTerrainTypeName)
					{
						fixTerrrainTypeIndex = terrainTypeIndex;
					}
				}
				// The command receives the hex's current terrain type index together with the new
				// one, and it runs through context.Editor instead of writing to the provider
				// directly.
				ITerrainEditionCommand command = new EditTileMapTerrainTypeCommand(context.WorldMapProvider.WorldMapTerrainTypeProvider.GetTerrainTypeIndex(this.OffsetCoords), fixTerrrainTypeIndex, this.OffsetCoords, context.WorldMapProvider);
				context.Editor.AddAndExecuteCommand(command, false);
				this.Fixed = true;
			}
		}
	}
}
