/*
 * Holds the pings of one content, or of all contents for the grouped stack, and shows up to
 * StackSize of them as pickers with a count label and a dismiss button. The owning pin clears and
 * refills the list with AddPingInfo, then calls Refresh. PostLoad must run before Refresh, and
 * PreUnload undoes what it set up. Clicking a picker rotates the front ping to the back, and the
 * dismiss button posts an order for the front ping.
 */
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class PingPin_StackItem : UIShowable
	{
		public interface IClient
		{
			bool ShowStack { get; }

			int StackSize { get; }

			PingPin_PickerItem PickerSampleItem { get; }
		}

		[SerializeField]
		private UITransform pickersContainer;

		[SerializeField]
		private UILabel stackedCountLabel;

		[SerializeField]
		private UIButton dismissButton;

		[SerializeField]
		private UITooltip dismissButtonTooltip;

		private PingPin_PickerItem[] pickers;

		/// <summary>
		/// Index 0 is the front ping: the one on the front picker, named in the tooltip and acted
		/// on by the dismiss button.
		/// </summary>
		private ListOfStruct<PingInfo> pingInfos = new ListOfStruct<PingInfo>();

		private IClient pingPinClient;

		/// <summary>
		/// True when built for PingContent.Error. Such a stack holds mixed contents, so each
		/// picker's picto is set per ping in Refresh.
		/// </summary>
		private bool isGroupedStack;

		public int PingInfoCount => pingInfos?.Length ?? 0;

		private PingPin_PickerItem FrontPicker => pickers[0];

		public void ClearPingInfos()
		{
			pingInfos.Clear();
		}

		public void AddPingInfo(ref PingInfo pingInfo)
		{
			// Inserting at index 0 makes the most recently added ping the front one.
			pingInfos.Insert(0, ref pingInfo);
		}

		public void PostLoad(IClient pingPin, PingContent content)
		{
			pingPinClient = pingPin;
			isGroupedStack = (content == PingContent.Error);
			int stackSize = pingPinClient.StackSize;
			UITransform container = pickersContainer;
			string itemName = "PingPin_Picker";
			int reservedCount = stackSize;
			container.ReserveChildren(reservedCount, pingPinClient.PickerSampleItem.transform, itemName);
			pickers = pickersContainer.GetComponentsInChildren<PingPin_PickerItem>();
			// A non-grouped stack has a single content, so its pickers get their picto once here
			// rather than on every Refresh.
			if (!isGroupedStack)
			{
				DataUtils.EnumUIMappers.GetEnumUIMapper(content);
				for (int i = 0; i < stackSize; i++)
				{
					pickers[i].RefreshPingContent(content);
				}
			}
			for (int j = 0; j < stackSize; j++)
			{
				pickers[j].LeftClick += PickerItem_LeftClick;
			}
		}

		public void PreUnload()
		{
			ClearPingInfos();
			int i = 0;
			for (int count = pickers.Length; i < count; i++)
			{
				pickers[i].LeftClick -= PickerItem_LeftClick;
				pickers[i].Unbind();
			}
			pickers = null;
			pingPinClient = null;
			isGroupedStack = false;
		}

		public void Refresh(bool showStack)
		{
			// The count label appears only when stacks are enabled and there is more than one
			// ping. With 5 pings it shows 5, while at most StackSize pickers are visible.
			bool showCount = showStack && PingInfoCount > 1;
			int pickerCount = pickers.Length;
			stackedCountLabel.UITransform.VisibleSelf = showCount;
			if (showCount)
			{
				stackedCountLabel.Text = FormatUtils.FormatAmount(PingInfoCount);
			}
			for (int i = 0; i < pickerCount; i++)
			{
				bool isFront = i == 0;
				bool hasPing = i < PingInfoCount;
				// Rank i shows pingInfos[i], and pickers past the ping count are hidden. Only the
				// front picker becomes interactive, and only while the count is shown.
				PingPin_PickerItem pickerAtRank = GetPickerAtRank(i);
				pickerAtRank.UITransform.VisibleSelf = hasPing;
				pickerAtRank.UITransform.InteractiveSelf = (isFront && showCount);
				if (hasPing)
				{
					if (isGroupedStack)
					{
						pickerAtRank.RefreshPingContent(pingInfos.Data[i].PingContent);
					}
					pickerAtRank.RefreshSourceEmpire(pingInfos.Data[i].SourceEmpireIndex);
					if (isFront)
					{
						pickerAtRank.RefreshTooltip(pingInfos.Data[i].TargetEmpireBits);
					}
				}
			}
			// Reads entry 0 without checking the count. PingPin calls Refresh only when the stack
			// has pings.
			bool isLocalSource = pingInfos.Data[0].SourceEmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			dismissButtonTooltip.Message = ((!isLocalSource) ? "%PingPinCloseButtonTooltipOther" : "%PingPinCloseButtonTooltipOwner");
		}

		protected override void Load()
		{
			dismissButton.LoadIfNecessary();
			base.Load();
			dismissButton.LeftClick += DismissButton_Click;
			dismissButton.RightClick += DismissButton_Click;
		}

		protected override void Unload()
		{
			dismissButton.LeftClick -= DismissButton_Click;
			dismissButton.RightClick -= DismissButton_Click;
			base.Unload();
		}

		private void DismissButton_Click(IUIButton button)
		{
			// The front ping is destroyed when the local empire sent it and acknowledged
			// otherwise. Both orders identify the ping by its pool allocation index, and left and
			// right clicks do the same thing.
			ref PingInfo frontPingInfo = ref pingInfos.Data[0];
			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			int poolAllocationIndex = frontPingInfo.PoolAllocationIndex;
			if (frontPingInfo.SourceEmpireIndex == empireIndex)
			{
				SandboxManager.PostOrder(new OrderDestroyPing
				{
					PingIndex = poolAllocationIndex
				});
			}
			else
			{
				SandboxManager.PostOrder(new OrderAcknowledgePing
				{
					PingIndex = poolAllocationIndex
				});
			}
		}

		private void PickerItem_LeftClick()
		{
			// Rotates the front ping to the back, so [a, b, c] becomes [b, c, a]. The next
			// PingPin.Refresh rebuilds the list in snapshot order.
			PingInfo item = pingInfos.Data[0];
			pingInfos.RemoveAt(0);
			pingInfos.Add(ref item);
			Refresh(pingPinClient.ShowStack);
		}

		private PingPin_PickerItem GetPickerAtRank(int rank)
		{
			// Rank 0 maps to the last child, so with 3 pickers ranks 0, 1 and 2 use pickers[2],
			// pickers[1] and pickers[0].
			return pickers[pickers.Length - 1 - rank];
		}
	}
}
