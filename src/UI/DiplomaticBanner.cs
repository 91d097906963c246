/*
 * Shows one portrait per major empire other than the local one, in a table whose line count and
 * banner width follow the number of rivals, plus a global pollution panel. OnPresentationStarted
 * reserves portraits and binds them into itemsPerEmpireIndex, which maps an empire index to its
 * portrait and keeps null at the local empire's slot. OnPresentationShuttingDown unbinds them and
 * drops the array. Changes in diplomatic data, pollution data and diplomatic notifications all
 * call Dirtyfy, and the following Refresh updates every portrait, the line count, the pollution
 * panel and help-layer tags.
 */
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using System;
using System.Collections;
using UnityEngine;
namespace Cyrotor.Mercury.UI
{
	public class DiplomaticBanner : GameWindow
	{
		/// <summary>
		/// Lower bound on portraits per line, applied only while the atmosphere holds pollution;
		/// the upper bound below applies in every case.
		/// </summary>
		[SerializeField]
		private int minimumNumberOfItemPerLine = 2;

		[SerializeField]
		private int maxNumberOfItemsPerLine = 4;

		[SerializeField]
		private UITransform globalTable;

		[SerializeField]
		private DiplomaticBanner_GlobalPollution globalPollution;

		[SerializeField]
		private UITable2D itemsTable;

		[SerializeField]
		private DiplomaticPortrait itemSample;

		/// <summary>
		/// Size of one portrait, read from the sample in Load and used to derive the banner width.
		/// </summary>
		private Vector2 itemWidthHeight = Vector2.zero;

		private DiplomaticPortrait[] itemsPerEmpireIndex;

		public override IEnumerator OnPresentationStarted()
		{
			int empiresCount = Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;

			// One child per rival, because the local empire gets no portrait: with 6 major
			// empires, 5 children are reserved from itemSample.
			Coroutine reserveCoroutine = itemsTable.UITransform.DoReserveChildren(empiresCount - 1, itemSample.transform, "Item");
			yield return reserveCoroutine;

			int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			// Resizing then clearing leaves every slot null, so the local empire's slot stays null
			// after the loop; other methods read null as no portrait.
			Array.Resize(ref itemsPerEmpireIndex, empiresCount);
			Array.Clear(itemsPerEmpireIndex, 0, empiresCount);
			DiplomaticPortrait[] components = itemsTable.GetComponentsInChildren<DiplomaticPortrait>();
			// j walks the table's children in order while i walks empire indices skipping the
			// local one, so child 0 goes to the first rival.
			int j = 0;
			for (int i = 0; i < empiresCount; ++i)
			{
				if (i != localEmpireIndex)
				{
					DiplomaticPortrait diplomaticPortrait = components[j++];
					itemsPerEmpireIndex[i] = diplomaticPortrait;
					diplomaticPortrait.Bind(i);
					diplomaticPortrait.UITransform.VisibleSelf = true;
				}
			}

			// Children beyond the number of rivals are hidden rather than destroyed.
			int count = components.Length;
			for (; j < count; ++j)
			{
				components[j].UITransform.VisibleSelf = false;
			}

			RefreshItemsPerLine();

			DiplomaticSnapshot diplomaticSnapshot = Snapshots.DiplomaticSnapshot;
			// The same handler is removed from these three events in OnPresentationShuttingDown.
			diplomaticSnapshot.PresentationDataChanged += Dirtyfy;

			IDiplomaticNotificationsController diplomaticNotificationsController = WindowsUtils.DiplomaticNotificationsController;
			diplomaticNotificationsController.Refreshed += Dirtyfy;

			PollutionSnapshot pollutionSnapshot = Snapshots.PollutionSnapshot;
			pollutionSnapshot.PresentationDataChanged += Dirtyfy;

			yield return base.OnPresentationStarted();

			Dirtyfy();
		}

		public override void OnPresentationShuttingDown()
		{
			DiplomaticSnapshot diplomaticSnapshot = Snapshots.DiplomaticSnapshot;
			diplomaticSnapshot.PresentationDataChanged -= Dirtyfy;

			IDiplomaticNotificationsController diplomaticNotificationsController = WindowsUtils.DiplomaticNotificationsController;
			diplomaticNotificationsController.Refreshed -= Dirtyfy;

			PollutionSnapshot pollutionSnapshot = Snapshots.PollutionSnapshot;
			pollutionSnapshot.PresentationDataChanged -= Dirtyfy;


			// Null when presentation never started or has already shut down; the local empire's
			// slot is null, hence the null-conditional Unbind.
			if (itemsPerEmpireIndex != null)
			{
				int itemsPerEmpireIndexLenght = itemsPerEmpireIndex.Length;
				for (int i = 0; i < itemsPerEmpireIndexLenght; ++i)
				{
					itemsPerEmpireIndex[i]?.Unbind();
				}
				Array.Clear(itemsPerEmpireIndex, 0, itemsPerEmpireIndexLenght);
				itemsPerEmpireIndex = null;
			}
			base.OnPresentationShuttingDown();
		}

		public override void OnLocalEmpireChange(int localEmpireIndex)
		{
			base.OnLocalEmpireChange(localEmpireIndex);
			if (!PresentationStarted)
			{
				return;
			}


			// move the item of the new local empire to the empty slot
			DiplomaticPortrait diplomaticPortrait = itemsPerEmpireIndex[localEmpireIndex];
			// The portrait leaves the new local empire and is rebound to the empty slot of the
			// former local empire; its old slot is then emptied.
			diplomaticPortrait.Unbind();
			int itemsPerEmpireIndexLenght = itemsPerEmpireIndex.Length;
			for (int i = 0; i < itemsPerEmpireIndexLenght; ++i)
			{
				if (itemsPerEmpireIndex[i] == null)
				{
					itemsPerEmpireIndex[i] = diplomaticPortrait;
					diplomaticPortrait.Bind(i);
				}
			}
			itemsPerEmpireIndex[localEmpireIndex] = null;
			Dirtyfy();
		}

		protected override void Load()
		{
			itemSample.LoadIfNecessary();
			itemsTable.LoadIfNecessary();
			base.Load();
			// Read after base.Load so the sample's size is available.
			itemWidthHeight = itemSample.UITransform.WidthHeight;
			itemsTable.UITransform.PositionOrSizeChange += ItemsTable_PositionOrSizeChanged;
		}

		protected override void Unload()
		{
			itemsTable.UITransform.PositionOrSizeChange -= ItemsTable_PositionOrSizeChanged;
			base.Unload();
		}

		protected override void Refresh()
		{
			base.Refresh();
			if (!PresentationStarted)
			{
				return;
			}

			DiplomaticScreen diplomaticScreen = WindowsUtils.GetWindow<DiplomaticScreen>();
			int numberOfItems = itemsPerEmpireIndex.Length;
			for (int empireIndex = 0; empireIndex < numberOfItems; ++empireIndex)
			{
				DiplomaticPortrait diplomaticPortrait = itemsPerEmpireIndex[empireIndex];
				// A null slot is the local empire, which has no portrait.
				if (!(diplomaticPortrait == null))
				{
					ref DiplomaticRelationSummaryInfo info = ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[empireIndex];
					diplomaticPortrait.Refresh(ref info);
					DiplomaticNotificationType diplomaticNotificationType = DiplomaticNotificationType.None;
					// Non-interactive portraits always show no notification, and a missing
					// DiplomaticScreen also yields None.
					if (diplomaticPortrait.UITransform.InteractiveSelf)
					{
						diplomaticNotificationType = diplomaticScreen?.ComputeNotificationType(empireIndex) ?? DiplomaticNotificationType.None;
					}
					diplomaticPortrait.RefreshNotification(diplomaticNotificationType);
				}
			}

			RefreshItemsPerLine();
			globalPollution.Refresh();
			RefreshStampTags();
		}

		private void RefreshStampTags()
		{
			EmpireInfo empireInfo = Utils.GameUtils.GetCurrentEmpireInfo();
			// An EraIndex below 4 selects EraBelowFiveTag, otherwise EraEqualOrAboveFiveTag.
			bool isEraBelowFive = empireInfo.EraIndex < 4;
			StampUtils.RefreshTagsIfLoaded(ref globalTable.Stamp, (!isEraBelowFive) ? HelpLayerTags.EraEqualOrAboveFiveTag : HelpLayerTags.EraBelowFiveTag);
		}

		private void RefreshItemsPerLine()
		{
			// Rivals are split over two rows, rounding up: 5 rivals give 5 / 2 = 2 plus 1 for the
			// remainder, so 3 per line.
			int itemPerEmpireIndex = itemsPerEmpireIndex.Length - 1;
			int itemsPerLine = itemPerEmpireIndex / 2;
			if (itemPerEmpireIndex % 2 != 0)
			{
				itemsPerLine += 1;
			}
			// With pollution present the clamp raises 1 rival to 2 per line; without it only the
			// maximum applies, so 1 rival stays at 1.
			bool areEmpiresContaminated = Snapshots.PollutionSnapshot.PresentationData.AtmospherePollutionStock > FixedPoint.Epsilon;

			if (areEmpiresContaminated)
				itemsPerLine = Mathf.Clamp(itemsPerLine, minimumNumberOfItemPerLine, maxNumberOfItemsPerLine);
			else
				itemsPerLine = Mathf.Min(itemsPerLine, maxNumberOfItemsPerLine);

			itemsTable.FixedLinesCount = itemsPerLine;
			// With 3 per line the width is 2 margins + 2 spacings + 3 item widths.
			UITransform.Width = itemsTable.HorizontalMargin * 2f + itemsTable.HorizontalSpacing * (float)(itemsPerLine - 1) + itemWidthHeight.x * (float)itemsPerLine;
		}

		private void ItemsTable_PositionOrSizeChanged(bool positionChanged, bool sizeChanged)
		{
			// The banner's height follows the table's height whenever the table is resized.
			if (sizeChanged)
			{
				UITransform.Height = itemsTable.UITransform.Height;
			}
		}
	}
}
