/*
 * Reports an error when the map offers fewer than two playable starting points. It adds a report
 * with a message and advice and, if a descriptor provider exists, raises the TooFewPlayers failure
 * flag on it. The report cannot be fixed automatically and only shows the two texts side by side
 * on one row.
 */
using Cyrotor;
using UnityEngine;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.Terrain.Edition;

namespace Cyrotor.Mercury.Presentation
{
	[CreateAssetMenu(fileName = "MapValidationSpawnPoints", menuName = "Mercury/MapValidations/MapValidationSpawnPoints")]
	public class MapValidationSpawnPoints : MapValidation
	{
		public override void Validate(ref MapValidationContext context)
		{
			// A count of 0 or 1 fails; a count of 2 or more passes without a report.
			if (context.WorldMapProvider.WorldMapEntitiesProvider.GetMaxPlayablePlayerCount() < 2)
			{
				string message = "Not enough starting point.";
				string advice = "Go in the Starting point tab to add starting point.";
				Report report = new Report(MapValidationReport.ReportLevel.Error, message, advice);

				context.MapValidationReports.Add(report);

				IWorldMapDescriptorProvider worldMapDescriptorProvider = context.WorldMapProvider.WorldMapDescriptorProvider;
				if (worldMapDescriptorProvider != null)
				{
					// The flag is OR-ed in, so any failure flags already set on the descriptor are
					// kept.
					worldMapDescriptorProvider.FailureFlags |= WorldMapFailureFlags.TooFewPlayers;
				}
			}
		}

		public class Report : MapValidationReport
		{
			public GUIContent AdviceGUIContent;

			public Report(MapValidationReport.ReportLevel level, string failReason, string advice)
				: base(level)
			{
				this.AdviceGUIContent = new GUIContent(advice);
				this.Message = failReason;
			}
			public override bool CanFix => false;

			public override void OnGUI(ref MapValidationContext context)
			{
				GUILayout.BeginHorizontal();
				GUILayout.Label(this.Message);
				GUILayout.Label(this.AdviceGUIContent);
				GUILayout.EndHorizontal();
			}
		}
	}
}
