/*
 * Scans every hex of the world map for a drop of more than MaxCliffHeight elevation steps to any
 * of its six neighbours, and adds each one to the validation context as a warning report. Validate
 * walks rows and columns. For each hex it steps to each neighbour in axial coordinates and maps
 * the result back to offset coordinates. Each Report keeps the higher and the lower hex. The user
 * can re-check the pair from the GUI and move the camera to the higher hex. While the drop is
 * still too steep, the report paints both hexes on the debug layer.
 */
using System;
using Cyrotor;
using Cyrotor.Hexagon;
using UnityEngine;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.Terrain.Edition;
using Cyrotor.Mercury.Terrain.Extensions;

namespace Cyrotor.Mercury.Presentation
{
	[CreateAssetMenu(fileName = "MapValidationCliff", menuName = "Mercury/MapValidations/MapValidationCliff")]
	public class MapValidationCliff : MapValidation
	{
		/// <summary>
		/// The largest allowed elevation difference between neighbouring hexes; Validate, the Check
		/// button and ShowMapFeedback all compare against it.
		/// </summary>
		public static readonly int MaxCliffHeight = 3;

		public override void Validate(ref MapValidationContext context)
		{
			IWorldMapProvider worldMapProvider = context.WorldMapProvider;
			int width = worldMapProvider.MapWidth;
			int height = worldMapProvider.MapHeight;
			OffsetCoords currentHexCoord;

			for (int row = 0; row < height; ++row)
			{
				for (int column = 0; column < width; ++column)
				{
					currentHexCoord.Row = row;
					currentHexCoord.Column = column;

					int currentElevation = worldMapProvider.WorldMapElevationProvider.GetElevation(currentHexCoord);

					// Only drops going down from the current hex are tested, so each steep pair is
					// reported once, from its higher side: elevations 7 and 3 give 4 > 3 and a
					// report with 7 as upper, while 7 and 4 give 3 and no report.
					for (int direction = 0; direction < 6; direction++)
					{
						// Stepping is done in axial space, where the six direction offsets are the
						// same for every hex; the result is then turned back into offset
						// coordinates and cycled over the map width and height before the lookup.
						OffsetCoords neighbourCoords = (currentHexCoord.ToAxialCoords() + AxialCoords.DirectionToAxialCoordses[direction])
							.ToOffsetCoords().GetCycled(width, height);
						
						int neighbourElevation = worldMapProvider.WorldMapElevationProvider.GetElevation(neighbourCoords);

						if (currentElevation - neighbourElevation > MaxCliffHeight)
						{
							Report report = new Report(MapValidationReport.ReportLevel.Warning, currentHexCoord, neighbourCoords);
							context.MapValidationReports.Add(report);
						}
					}
				}
			}
		}

		public class Report : MapValidationReport
		{
            public static readonly GUIContent CheckGUIContent = new GUIContent("Check");

            public OffsetCoords UpperOffsetCoords;
			public OffsetCoords LowerOffsetCoords;
            
			public bool CheckFailed;

			public Report(MapValidationReport.ReportLevel level, OffsetCoords upperOffsetCoords, OffsetCoords lowerOffsetCoords)
				: base(level)
			{
				this.UpperOffsetCoords = upperOffsetCoords;
				this.LowerOffsetCoords = lowerOffsetCoords;
				this.Message = "Cliff between " + upperOffsetCoords.ToString() + " and " + lowerOffsetCoords.ToString() + " is too high";
			}
			
			public override bool CanFix => false;

			public override void OnGUI(ref MapValidationContext context)
			{
				GUILayout.BeginHorizontal();
				FontStyle fontStyle = GUI.skin.label.fontStyle;
				GUI.skin.label.fontStyle = this.Focused ? FontStyle.Bold : fontStyle;
				GUILayout.Label(this.Message);
				Color color = GUI.color;
				// GUI.color is changed after the label and before the Button call, so a failed
				// check tints only the Check button red.
				GUI.color = this.CheckFailed ? Color.red : color;
				// A click re-reads both elevations, so edits made since validation count; if the
				// absolute difference is now within MaxCliffHeight the report becomes Fixed,
				// otherwise CheckFailed is set.
				if (GUILayout.Button(CheckGUIContent))
				{
					int upperElevation = context.WorldMapProvider.WorldMapElevationProvider.GetElevation(this.UpperOffsetCoords);
					int lowerElevation = context.WorldMapProvider.WorldMapElevationProvider.GetElevation(this.LowerOffsetCoords);
					if(Math.Abs(upperElevation - lowerElevation) <= MaxCliffHeight)
					{
						this.Fixed = true;
					}
					else
					{
						this.CheckFailed = true;
					}
				}
				// Color and label font style are shared GUI state, so they are restored before the
				// group closes to keep later controls unaffected.
				GUI.color = color;
				GUI.skin.label.fontStyle = fontStyle;
				GUILayout.EndHorizontal();
			}

            public override void Focus(ref MapValidationContext context)
			{
				AbstractMercuryCameraMover abstractMercuryCameraMover = UnityEngine.Object.FindObjectOfType<AbstractMercuryCameraMover>();
				if (abstractMercuryCameraMover != null)
				{
					// The plane position's x and y become world x and z, and y is the terrain
					// height converted from the hex's elevation step.
					var hexCenter = TerrainHexagonMath.OffsetHexToPlanePosition(this.UpperOffsetCoords);
					Vector3 position;
					position.x = hexCenter.x;
					position.y = TerrainHexagonMath.HexElevationStepToTerrainElevation(context.WorldMapProvider.WorldMapElevationProvider.GetElevation(this.UpperOffsetCoords));
					position.z = hexCenter.y;
					abstractMercuryCameraMover.FocusAt(position, new Vector2(0.5f, 0.5f), -1f, 1f);
				}
				this.Focused = true;
			}

            public override void ShowMapFeedback(ref MapValidationContext context)
			{
				if(this.Fixed)
				{
					return;
				}

				int upperElevation = context.WorldMapProvider.WorldMapElevationProvider.GetElevation(this.UpperOffsetCoords);
				int lowerElevation = context.WorldMapProvider.WorldMapElevationProvider.GetElevation(this.LowerOffsetCoords);
				Color color = new Color(1, 0, 0, 0.5f);

				// The red tint appears only while the pair is still too steep, but the borders,
				// zone and elevation values below are still drawn until the report is marked
				// Fixed.
				if (Math.Abs(upperElevation - lowerElevation) > MaxCliffHeight)
				{
					context.TerrainDebuggingService.SetHexagonColor(context.DebugLayerId, this.UpperOffsetCoords, color);
					context.TerrainDebuggingService.SetHexagonColor(context.DebugLayerId, this.LowerOffsetCoords, color);
				}
				
				// A focused report gets a far wider outer border (0.6 against 0.07) so it stands
				// out among the other reports drawn on the same layer.
				float outerBorderWidth = this.Focused ? 0.6f : 0.07f;
				context.TerrainDebuggingService.SetHexagonOuterBorderColor(context.DebugLayerId, this.UpperOffsetCoords, Color.black);
				context.TerrainDebuggingService.SetHexagonOuterBorderWidth(context.DebugLayerId, this.UpperOffsetCoords, outerBorderWidth);
				context.TerrainDebuggingService.SetHexagonZoneId(context.DebugLayerId, this.UpperOffsetCoords, 1);
				context.TerrainDebuggingService.SetHexagonIntValues(context.DebugLayerId, this.UpperOffsetCoords, upperElevation, int.MaxValue, int.MaxValue, int.MaxValue);
				
				context.TerrainDebuggingService.SetHexagonOuterBorderColor(context.DebugLayerId, this.LowerOffsetCoords, Color.black);
				context.TerrainDebuggingService.SetHexagonOuterBorderWidth(context.DebugLayerId, this.LowerOffsetCoords, outerBorderWidth);
				context.TerrainDebuggingService.SetHexagonZoneId(context.DebugLayerId, this.LowerOffsetCoords, 1);
				context.TerrainDebuggingService.SetHexagonIntValues(context.DebugLayerId, this.LowerOffsetCoords, lowerElevation, int.MaxValue, int.MaxValue, int.MaxValue);
			}
		}
	}
}
