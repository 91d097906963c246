/*
 * Builds the terrain header of a tile tooltip for the tile under the cursor: the terrain name, an
 * optional point-of-interest name, resource failure text, a river line and a round house or jetty
 * line. Bind gives up, so nothing is shown, when there is no cursor controller or the highlighted
 * tile is unexplored. Otherwise it reads the local empire's tile info from the game snapshot and
 * looks up terrain and point-of-interest definitions in the world snapshot by index. What a
 * resource deposit shows depends on the current empire's knowledge of that resource. Unbind clears
 * the label texts before the base unbinds.
 */
using Cyrotor.Graphics.Tooltips;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Wrappers;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Translations;
using Cyrotor.Mercury.Data.Simulation;
using UnityEngine;
using UI_Cyrotor = Cyrotor.UI;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class TerrainTitleTooltipBrick : TooltipBrick
	{
		[SerializeField]
		protected UILabel terrainTypeLabel;

		[SerializeField]
		protected UILabel pointOfInterestLabel;


		[SerializeField]
		protected UILabel resourceDepositFailureFlags;

		[SerializeField]
		protected UILabel riverLabel;

		[SerializeField]
		protected UILabel roundHouseLabel;

		/// <summary>
		/// Name of the UI mapper whose title is shown on the river line.
		/// </summary>
		private static readonly StaticString riverUIMapperName = new StaticString("River");

		public override void Unbind()
		{
			terrainTypeLabel.Text		= string.Empty;
			pointOfInterestLabel.Text	= string.Empty;
			riverLabel.Text				= string.Empty;
			roundHouseLabel.Text        = string.Empty;

			base.Unbind();
		}

		protected override bool Bind(string message, object target, object context)
		{
			base.Bind(message, target, context);

			if (Presentation.Presentation.PresentationCursorController == null)
			{
				return false;
			}
			// The tile's data is read only after this check, so unexplored tiles never reveal
			// terrain or resources.
			if (!Presentation.Presentation.PresentationVisibilityController.IsTileExplored(Presentation.Presentation.PresentationCursorController.CurrentHighlightedPosition))
			{
				return false;
			}
			WorldPosition currentHighlightedPosition = Presentation.Presentation.PresentationCursorController.CurrentHighlightedPosition;
			int tileIndex = currentHighlightedPosition.ToTileIndex();
			// Taken by ref into the snapshot array, so the struct is read in place rather than
			// copied; the index comes from ToTileIndex above.
			ref TileInfo tileInfo = ref Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Data[tileIndex];
			byte terrainType = tileInfo.TerrainType;
			TerrainTypeDefinition terrainTypeDefinition = Interop.Snapshots.WorldSnapshot.PresentationData.TerrainTypeDefinitions[terrainType];
			terrainTypeLabel.Text						= Utils.DataUtils.GetTitle(terrainTypeDefinition.Name);
			pointOfInterestLabel.UITransform.VisibleSelf = tileInfo.HasPOI();
			// The failure label starts with the POI label's visibility, so it stays hidden on
			// tiles without a point of interest; the deposit branch below refines it.
			resourceDepositFailureFlags.UITransform.VisibleSelf = pointOfInterestLabel.UITransform.VisibleSelf;

			if (pointOfInterestLabel.UITransform.VisibleSelf)
			{
				PointOfInterestDefinition pointOfInterestDefinition = Interop.Snapshots.WorldSnapshot.PresentationData.PointOfInterestDefinitions[tileInfo.PointOfInterest];
				ResourceDepositDefinition resourceDepositDefinition = pointOfInterestDefinition as ResourceDepositDefinition;
				StaticString poiDefinitionName = pointOfInterestDefinition.Name;
				bool isStrategicFailure = false;
				// Only resource deposits can show failure text; any other kind of point of
				// interest hides it.
				resourceDepositFailureFlags.UITransform.VisibleSelf = resourceDepositDefinition != null;

				if (resourceDepositDefinition != null)
				{
					ResourceDefinition resourceDef = resourceDepositDefinition.ResourceDefinition;
					// The current empire's resource info is indexed by the deposit's resource type
					// and read by ref.
					ref ResourceInfo currentResourceInfo = ref Utils.GameUtils.GetCurrentEmpireInfo().ResourceInfo[(int)resourceDef.ResourceType];

					// Three cases: a resource that has neither appeared nor been unlocked for
					// extraction hides the POI label entirely; an undiscovered one with an access
					// count of zero or less keeps the label but shows a generic unknown name for
					// its category; any other keeps the deposit's own name.
					if (!currentResourceInfo.HasAppeared && !currentResourceInfo.IsExtractionUnlocked)
					{
						pointOfInterestLabel.UITransform.VisibleSelf = false;
					} else if (!currentResourceInfo.IsDiscovered && currentResourceInfo.AccessCount <= 0)
					{
						if (resourceDef is StrategicResourceDefinition)
						{
							poiDefinitionName = Cyrotor.Mercury.UI.Wrappers.Resource.ResourceStrategicUnknown;
						} else if (resourceDef is LuxuryResourceDefinition)
						{
							poiDefinitionName = Cyrotor.Mercury.UI.Wrappers.Resource.ResourceLuxuryUnknown;
						} else
						{
							poiDefinitionName = Cyrotor.Mercury.UI.Wrappers.Resource.ResourceUnknown;
						}
					}
					// This overrides the earlier setting: failure text needs the resource to have
					// appeared and at least one failure flag set.
					resourceDepositFailureFlags.UITransform.VisibleSelf = currentResourceInfo.HasAppeared && currentResourceInfo.ResourceFailureFlags != 0;

					if (resourceDepositFailureFlags.UITransform.VisibleSelf)
					{
						resourceDepositFailureFlags.Text = FailureUtils.GenerateFailures(currentResourceInfo.ResourceFailureFlags, ref currentResourceInfo.ResourceUnlockInfo).Translate();

						// Only a discovered resource with failures gets its name colored in the
						// failure color below.
						if (currentResourceInfo.IsDiscovered)
						{
							isStrategicFailure = true;
						}
					}
				}

				// The definition name is mapped to its title key and then localized.
				string legibleString = Utils.DataUtils.GetTitle(poiDefinitionName);
				legibleString = Utils.TextUtils.Localize(legibleString, false);
				pointOfInterestLabel.Text = isStrategicFailure ? Utils.TextUtils.ColorizeText(legibleString, TextUtils.FailureColorHexa) : legibleString;
			}

			riverLabel.UITransform.VisibleSelf = tileInfo.HasRiver();
			if (riverLabel.UITransform.VisibleSelf)
			{
				riverLabel.Text = Utils.DataUtils.GetTitle(riverUIMapperName);
			}

			// The label is visible only when a round house or jetty is found on this tile.
			roundHouseLabel.UITransform.VisibleSelf = TryRefreshRoundHouseLabelContent(tileIndex);

			return true;
		}

		/// <summary>
		/// Scans round houses, then jetties, for an entry with a non-negative PoolAllocationIndex
		/// on this tile and sets the label to the matching key. Negative entries are skipped. A
		/// round house wins over a jetty on the same tile because its loop returns first.
		/// </summary>
		private bool TryRefreshRoundHouseLabelContent(int tileIndex)
		{
			RoundHouseInfo[] roundHouseInfoArray = Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.RoundHouseInfo.Data;
			int numberOfRoundHouses = roundHouseInfoArray.Length;

			for (int index = 0; index < numberOfRoundHouses; index++)
			{
				ref RoundHouseInfo roundHouseInfo = ref roundHouseInfoArray[index];

				if (roundHouseInfo.PoolAllocationIndex >= 0 && roundHouseInfo.TileIndex == tileIndex)
				{
					this.roundHouseLabel.Text = "%RoundHouseTitle";
					return true;
				}
			}

			// Jetties use the same RoundHouseInfo struct, so the array variable is reused.
			roundHouseInfoArray = Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.JettyInfo.Data;
			int numberOfJetties = roundHouseInfoArray.Length;

			for (int index = 0; index < numberOfJetties; index++)
			{
				ref RoundHouseInfo roundHouseInfo = ref roundHouseInfoArray[index];

				if (roundHouseInfo.PoolAllocationIndex >= 0 && roundHouseInfo.TileIndex == tileIndex)
				{
					this.roundHouseLabel.Text = "%JettyTitle";
					return true;
				}
			}

			return false;
		}
	}
}
