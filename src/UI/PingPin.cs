/*
 * Shows the pings on one tile as four stack items: one for each of the first three PingContent
 * values, plus a merged stack at index 3 that receives every visible ping. PostLoad creates and
 * wires the stack items, Refresh refills them from the ping snapshot each time, and PreUnload
 * releases them. The pins config decides whether the per-content stacks or the merged one is
 * shown, and whether stacked counts appear. The class also serves as the IClient that stack items
 * query for the picker sample, stack size and stack visibility.
 */
using Cyrotor;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class PingPin : Pin<PingSnapshot.PingInfoPerTile>, PingPin_StackItem.IClient
	{
		/// <summary>
		/// Also the index of the merged stack item, since StackSize + 1 items are created.
		/// IClient.StackSize returns the literal 3 rather than this constant, so both must change
		/// together.
		/// </summary>
		private const int StackSize = 3;

		[SerializeField]
		private PingPin_PickerItem pickerSampleItem;

		[SerializeField]
		private PingPin_StackItem stackSample;

		[SerializeField]
		private UITable1D stacksTable;

		/// <summary>
		/// Indexed by PingContent value for 0 to 2, with the merged stack at index 3. Set in
		/// PostLoad and null again after PreUnload.
		/// </summary>
		private PingPin_StackItem[] stackPerContent;

		public override bool AlwaysOnForeground
		{
			get
			{
				return true;
			}
		}

		bool PingPin_StackItem.IClient.ShowStack
		{
			get
			{
				return !GetPinsConfig<PingPinsConfig>().HideStack;
			}
		}

		int PingPin_StackItem.IClient.StackSize
		{
			get
			{
				return 3;
			}
		}

		PingPin_PickerItem PingPin_StackItem.IClient.PickerSampleItem
		{
			get
			{
				return pickerSampleItem;
			}
		}

		/// <summary>
		/// The value is treated as the distance from one stack item's start to the next. For
		/// example, 40 with a 30-wide sample gives a gap of 10.
		/// </summary>
		public float StackTableSpacing
		{
			set
			{
				stacksTable.Spacing = value - stackSample.UITransform.Width;
			}
		}

		public override void Bind(PingSnapshot.PingInfoPerTile presentationInfo)
		{
			base.Bind(presentationInfo);
		}

		public override void Unbind()
		{
			base.Unbind();
		}

		/// <summary>
		/// Two pins match when they sit on the same tile; the ping lists are not compared.
		/// </summary>
		public override bool IsBoundTo(PingSnapshot.PingInfoPerTile presentationInfo)
		{
			return PresentationInfo.TileIndex == presentationInfo.TileIndex;
		}

		public override void PostLoad(PinsSubset_Old<PingSnapshot.PingInfoPerTile> pinsSubset)
		{
			base.PostLoad(pinsSubset);
			int stackCount = StackSize + 1;
			// The stack items are reserved as children of the table from the sample and then
			// collected back in child order, so array index i is the stack item told content
			// (PingContent)i.
			stacksTable.UITransform.ReserveChildren(stackCount, stackSample.transform, "Item");
			stackPerContent = stacksTable.GetComponentsInChildren<PingPin_StackItem>();
			for (int i = 0; i < stackCount; i++)
			{
				stackPerContent[i].PostLoad(this, (PingContent)i);
			}
		}

		public override void PreUnload()
		{
			int i = 0;
			for (int count = stackPerContent.Length; i < count; i++)
			{
				stackPerContent[i].PreUnload();
			}
			stackPerContent = null;
			base.PreUnload();
		}

		protected override void Refresh()
		{
			base.Refresh();
			int stackCount = stackPerContent.Length;
			for (int i = 0; i < stackCount; i++)
			{
				// Every stack is emptied first because the loop below only adds pings, and a ping
				// no longer listed for the tile must disappear.
				stackPerContent[i].ClearPingInfos();
			}
			PingSnapshot.Data presentationData = Snapshots.PingSnapshot.PresentationData;
			ref DiplomaticEmpireSummary localEmpireDiplomaticSummary = ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary;
			int mergedIndex = 3;
			int pingCount = PresentationInfoRef.PingCount;
			for (int j = 0; j < pingCount; j++)
			{
				int index = PresentationInfoRef.PingInfoIndexes[j];
				ref PingInfo pingInfo = ref presentationData.Pings.Data[index];
				// Each visible ping goes into its content's stack and into the merged stack, so
				// the merged count is the sum of the others. AddPingInfo inserts at the front, so
				// the last listed ping becomes the front one. For example, pings of contents 0, 0
				// and 2 give counts 2, 0, 1 and a merged count of 3.
				if (GameUtils.IsPingVisibleBy(ref pingInfo, ref localEmpireDiplomaticSummary, addMergedBit: true))
				{
					stackPerContent[(int)pingInfo.PingContent].AddPingInfo(ref pingInfo);
					stackPerContent[mergedIndex].AddPingInfo(ref pingInfo);
				}
			}
			PingPinsConfig pinsConfig = GetPinsConfig<PingPinsConfig>();
			bool mergeContents = pinsConfig.MergeContents;
			bool showStack = !pinsConfig.HideStack;
			// The per-content stacks show only when not merging and the merged stack only when
			// merging, so the two sets are never visible together. Empty stacks stay hidden and
			// are not refreshed.
			for (int k = 0; k < mergedIndex; k++)
			{
				PingPin_StackItem stackItem = stackPerContent[k];
				bool isVisible = !mergeContents && stackItem.PingInfoCount > 0;
				stackItem.UpdateVisibility(isVisible);
				if (isVisible)
				{
					stackItem.Refresh(showStack);
				}
			}
			PingPin_StackItem mergedStackItem = stackPerContent[mergedIndex];
			bool isMergedVisible = mergeContents && mergedStackItem.PingInfoCount > 0;
			mergedStackItem.UpdateVisibility(isMergedVisible);
			if (isMergedVisible)
			{
				mergedStackItem.Refresh(showStack);
			}
		}
	}
}
