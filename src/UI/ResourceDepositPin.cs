/*
 * Shows a resource deposit pin on the map. While a settlement cursor for a local empire's
 * settlement is active, it also offers an inline control to queue an extractor on the deposit.
 * Binding records the deposit's data index and tile. When a district placement cursor snapshot
 * exists, binding also subscribes RefreshTags to it, so the pin gets a tutorial tag while its tile
 * is a valid placement target. RefreshData drops that binding if the pin cache points at another
 * data index. Refresh then decides queue visibility through IsAnyExtractorQueueable and
 * IsExtractorQueueable.
 */
using Cyrotor.Framework.Localization;
using Cyrotor.Graphics.Windows;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI {
	public class ResourceDepositPin : UIShowable, IPin {
		#region Fields
		/// <summary>
		/// Raised from OnEndHide once the hide has finished, with this pin as the argument.
		/// </summary>
		public event Action<IPin> OnVisibleFalse;
		[NonSerialized]
		public ResourceDepositPinSubset PinsSubset;
		[SerializeField]
		private ResourcePinCompagnon compagnon = null;
		[SerializeField]
		private ResourceDepositPin_QueueExtractor queueExtractor = null;

		/// <summary>
		/// Both stay -1 while no deposit is bound, and UnbindData resets them together.
		/// </summary>
		private int resourceDepositIndex = -1;
		private int resourceDepositTileIndex = -1;
		#endregion
		#region Properties
		UITransform IPin.UITransform { get { return UITransform; } }
		bool IPin.AlwaysOnForeground { get { return false; } }
		#endregion
		#region Methods
		#region IPin
		void IPin.Bind(ref PinCache pinCache, IPinsSubset pinsSubset) {
			ref var info = ref PinsSubset.GetData(pinCache.DataIndex);
			compagnon.Bind(info.Resource);
			BindData(ref info, pinCache.DataIndex);
		}

		void IPin.RefreshData(ref PinCache pinCache, IPinsSubset pinsSubset) {
			// If the cache now holds another index, the old binding is dropped and the index
			// becomes -1, so the following Refresh takes the hidden branch. For example, a pin
			// bound to 3 whose cache now says 5 hides and clears its queue control.
			if (resourceDepositIndex != pinCache.DataIndex) {
				UnbindData();
			}
			Refresh();
		}

		void IPin.Unbind() {
			// UnbindData runs only when data is bound; the companion is unbound either way.
			if (resourceDepositIndex >= 0) {
				UnbindData();
			}
			compagnon.Unbind();
		}

		void IPin.LoadIfNecessary() {
			base.LoadIfNecessary();
		}

		void IPin.Show(bool instant) {
			base.Show(instant);
		}

		void IPin.Hide(bool instant) {
			base.Hide(instant);
		}
		protected override void OnEndHide(bool instant) {
			base.OnEndHide(instant);
			OnVisibleFalse?.Invoke(this);
		}
		#endregion

		public static string LocalizeTooltip(StaticString extractorDefinitionName, SimulationEntityGUID settlementGuid, ResourceType resourceType, ConstructionFailureFlags failures) {
			var data = Interop.Snapshots.GameSnapshot.PresentationData;
			var extractor = Utils.GameUtils.GetConstructibleDefinition(extractorDefinitionName);
			// The stability prerequisite text is computed once and reused for both
			// stability-related failure flags below.
			var stabilityName = Utils.GameUtils.Settlement.TranslateStabilityPrerequisite(ref extractor.SettlementStabilityPrerequisite);
			int index = data.GetIndexForSettlement(settlementGuid);
			// Uses the shared GameUtils builder, which is cleared first; the result is read back
			// from it at the end.
			Utils.GameUtils.StringBuilder.Clear();

			ref var empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
			ref var resourceInfo = ref empireInfo.ResourceInfo[(int)resourceType];
			var resourceMapper = Utils.GameUtils.Resources.GetUIMapper(resourceType, ref empireInfo);

			ref var settlementInfo = ref data.SettlementInfo[index];
			// The first line names the extractor, the settlement and the resource. A resource with
			// no UI mapper shows error text built from its enum name instead.
			Utils.GameUtils.StringBuilder.Append(
				Utils.TextUtils.StartLocalize("%ResourceDepositPinQueueExtractorDescription")
				.AddParam(Utils.DataUtils.GetLocalizedTitle(extractorDefinitionName))
				.AddParam(settlementInfo.EntityName)
				.AddParam(resourceMapper != null ? Utils.TextUtils.Localize(resourceMapper.Title) : Utils.TextUtils.ErrorText(resourceType.ToString()))
				.Translate());

			// Failure reasons are appended only once the resource has appeared for the current
			// empire.
			if (resourceInfo.HasAppeared) {
				((IFailureWorker)FailureUtils.GenerateFailures(failures)
					.AppendParam(ConstructionFailureFlags.NotEnoughSettlementStability, stabilityName)
					.AppendParam(ConstructionFailureFlags.SettlementHoused, stabilityName))
					.Translate(Utils.GameUtils.StringBuilder);
			}
			return Utils.GameUtils.StringBuilder.ToString();
		}

		private void BindData(ref ResourceDepositInfo info, int dataIndex) {
			resourceDepositIndex = dataIndex;
			resourceDepositTileIndex = info.TileIndex;
			// The placement cursor snapshot may be null. Subscribing and the first tag refresh
			// happen only when it exists.
			if (Interop.Snapshots.DistrictPlacementCursorSnapshot != null) {
				Interop.Snapshots.DistrictPlacementCursorSnapshot.PresentationDataChanged += RefreshTags;
				RefreshTags();
			}
		}

		private void UnbindData() {
			if (Interop.Snapshots.DistrictPlacementCursorSnapshot != null) {
				Interop.Snapshots.DistrictPlacementCursorSnapshot.PresentationDataChanged -= RefreshTags;
			}
			// Tags are cleared here so that no tag outlives the binding.
			Stamp.ClearTags();
			resourceDepositTileIndex = -1;
			resourceDepositIndex = -1;
		}

		private void Refresh() {
			if (resourceDepositIndex >= 0) {
				ref var info = ref PinsSubset.GetData(resourceDepositIndex);
				compagnon.Refresh();
				// IsAnyExtractorQueueable runs first, so the per-tile checks run only when a
				// refreshed settlement cursor for an uncaptured local settlement is active.
				bool queueVisible = IsAnyExtractorQueueable() && IsExtractorQueueable(info.Resource, info.TileIndex);
				queueExtractor.UpdateVisibility(queueVisible, false);
				if (queueVisible) {
					// This index is non-negative here, because IsExtractorQueueable has already
					// required it.
					int availableConstructionIndex = Interop.Snapshots.SettlementCursorSnapshot.PresentationData.GetExtractorAvailableConstructionIndex(info.Resource);
					var settlementCursorData = Interop.Snapshots.SettlementCursorSnapshot.PresentationData;
					queueExtractor.Refresh(info.Resource, ref settlementCursorData.AvailableConstructionInfos[availableConstructionIndex], settlementCursorData.SettlementGUID, info.TileIndex);
				} else {
					queueExtractor.Clear();
				}
			} else {
				queueExtractor.Hide(false);
				queueExtractor.Clear();
			}
		}

		private void RefreshTags() {
			Stamp.ClearTags();
			if (Presentation.Presentation.PresentationCursorController.CurrentCursor is DistrictPlacementCursor) {
				// No tags are set until the placement snapshot has been refreshed. None are set
				// for districts that are not extension districts or that do not extract resources.
				if (!Interop.Snapshots.DistrictPlacementCursorSnapshot.HasBeenRefreshedSinceStarted) {
					return;
				}

				var extensionDistrictDefinition = Utils.GameUtils.GetConstructibleDefinition(((DistrictPlacementCursor)Presentation.Presentation.PresentationCursorController.CurrentCursor).ConstructibleDefinitionName) as ExtensionDistrictDefinition;
				if (extensionDistrictDefinition == null) {
					return;
				}

				if (extensionDistrictDefinition.ExtractResource) {
					var districtPlacementEvaluation = Interop.Snapshots.DistrictPlacementCursorSnapshot.PresentationData.PlacementEvaluation;
					int validTileCount = districtPlacementEvaluation.ValidTileCount;
					// Scans the valid tiles in turn and stops at the first match, so the tag is
					// added at most once.
					for (int i = 0; i < validTileCount; i++) {
						int tileIndex = districtPlacementEvaluation.ValidTiles[i].TileIndex;
						if (resourceDepositTileIndex == tileIndex) {
							Stamp.AddTag(Data.Tutorial.TutorialTags.DistrictPlacementValidTarget);
							break;
						}
					}
				}
			}
		}

		internal static bool IsExtractorQueueable(ResourceType resource, int tileIndex) {
			var data = Interop.Snapshots.GameSnapshot.PresentationData;

			ref var tileInfo = ref data.LocalEmpireInfo.TileInfo.Data[tileIndex];
			ref var territoryInfo = ref data.TerritoryInfo.Data[tileInfo.TerritoryIndex];

			// Rejects, in order: territories without a settlement, settlements other than the
			// cursor's, resources with no extractor construction available, tiles with a current
			// construction in the cursor's settlement, and tiles with an empire-wide construction.
			if (territoryInfo.SettlementIndex < 0) {
				return false;
			}

			if (territoryInfo.SettlementGUID != Interop.Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID) {
				return false;
			}

			if (Interop.Snapshots.SettlementCursorSnapshot.PresentationData.GetExtractorAvailableConstructionIndex(resource) < 0) {
				return false;
			}
			if (Interop.Snapshots.SettlementCursorSnapshot.PresentationData.IndexOfCurrentConstructionInfoAt(tileIndex) >= 0) {
				return false;
			}
			if (data.IndexOfEmpireWideConstructionAt(tileIndex) >= 0) {
				return false;
			}
			return true;
		}

		internal static bool IsAnyExtractorQueueable() {
			// Requires a SettlementCursor whose snapshot has been refreshed since it started. The
			// settlement found by the cursor's GUID must be owned by the local empire and not
			// captured.
			if (Presentation.Presentation.PresentationCursorController.CurrentCursor is SettlementCursor == false) {
				return false;
			}
			if (Interop.Snapshots.SettlementCursorSnapshot.HasBeenRefreshedSinceStarted == false) {
				return false;
			}

			var data = Interop.Snapshots.GameSnapshot.PresentationData;
			var settlementGuid = Interop.Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID;
			int settlementIndex = data.GetIndexForSettlement(settlementGuid);
			if (settlementIndex < 0) {
				return false;
			}

			ref var settlementInfo = ref data.SettlementInfo.Data[settlementIndex];
			if (settlementInfo.EmpireIndex != data.LocalEmpireInfo.EmpireIndex) {
				return false;
			}

			if (settlementInfo.IsCaptured) {
				return false;
			}
			return true;
		}
		#endregion
	}
}
