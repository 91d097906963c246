/*
 * Draws a map pin for a stack of bombardment aftermaths, filtered for the local empire. Each
 * refresh first fetches the aftermath entries for the pin's stack. It then shows the striker
 * emblem and bombardment type of the first entry, and when there is more than one entry, a count
 * label and stacked backplates. Button clicks are forwarded through the LeftClick and DismissPin
 * events. The pin's size and line follow flags in the bombardment pins config.
 */
using Cyrotor;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class BombardmentAftermathPin : Pin<BombardmentAftermathStack>
	{
		public event Action<BombardmentAftermathPin> LeftClick;

		public event Action<BombardmentAftermathPin> DismissPin;

		public UITransform PinGroup
		{
			get
			{
				return this.pinGroup;
			}
		}

		public UITransform PinLine
		{
			get
			{
				return this.pinLine;
			}
		}

		public override bool AlwaysOnForeground
		{
			get
			{
				return true;
			}
		}

		public override void PostLoad(PinsSubset_Old<BombardmentAftermathStack> pinsSubset)
		{
			base.PostLoad(pinsSubset);
			// Creates numberOfStackItems copies of the stack sample under the stacks group and
			// keeps them in stackItems. They stay hidden until RefreshStacks decides how many to
			// show.
			this.stacksGroup.ReserveChildren(this.numberOfStackItems, this.stackSample.transform, "StackItem");
			int count = this.stacksGroup.Children.Count;
			for (int i = 0; i < count; i++)
			{
				UITransform data = this.stacksGroup.Children.Data[i];
				this.stackItems.Add(data);
			}
			int stackItemCount = (this.stackItems != null) ? this.stackItems.Count : 0;
			for (int j = 0; j < stackItemCount; j++)
			{
				this.stackItems[j].VisibleSelf = false;
			}
		}

		public override void PreUnload()
		{
			// Hides every stack item and forgets them before the base class unloads.
			int stackItemCount = (this.stackItems != null) ? this.stackItems.Count : 0;
			for (int i = 0; i < stackItemCount; i++)
			{
				UITransform stackItem = this.stackItems[i];
				bool hasTransform = stackItem != null;
				if (hasTransform)
				{
					stackItem.VisibleSelf = false;
				}
			}
			this.stackItems.Clear();
			base.PreUnload();
		}

		public override void Bind(BombardmentAftermathStack bombardmentAftermathStack)
		{
			base.Bind(bombardmentAftermathStack);
		}

		public override void Unbind()
		{
			base.Unbind();
		}

		public override bool IsBoundTo(BombardmentAftermathStack bombardmentAftermathStack)
		{
			// A pin matches a stack by pool allocation index, not by reference, so a different
			// stack value with the same index still counts as bound.
			return this.PresentationInfo.PoolAllocationIndex == bombardmentAftermathStack.PoolAllocationIndex;
		}

		protected override void Load()
		{
			// The buttons are loaded before the base load and before any handler is attached.
			// Unload detaches the same five handlers before its base unload.
			this.pinButton.LoadIfNecessary();
			this.openPinButton.LoadIfNecessary();
			this.dismissButton.LoadIfNecessary();
			base.Load();
			this.pinButton.LeftClick += this.PinButton_LeftClick;
			this.pinButton.RightClick += this.PinButton_RightClick;
			// The open button raises the same LeftClick event as a left click on the pin itself.
			this.openPinButton.LeftClick += this.PinButton_LeftClick;
			this.dismissButton.LeftClick += this.DismissButton_LeftClick;
			this.dismissButton.RightClick += this.DismissButton_RightClick;
		}

		protected override void Unload()
		{
			this.pinButton.LeftClick -= this.PinButton_LeftClick;
			this.pinButton.RightClick -= this.PinButton_RightClick;
			this.openPinButton.LeftClick -= this.PinButton_LeftClick;
			this.dismissButton.LeftClick -= this.DismissButton_LeftClick;
			this.dismissButton.RightClick -= this.DismissButton_RightClick;
			base.Unload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// Height is copied from the pin group each time the pin is shown. The pin state is
			// applied instantly so the size does not animate while appearing.
			this.UITransform.Height = this.PinGroup.Height;
			this.UITransform.InteractiveSelf = true;
			this.RefreshPinState(true);
		}

		protected override void OnBeginHide(bool instant)
		{
			// Input is turned off before the hide starts, so the pin cannot be clicked while
			// hiding.
			this.UITransform.InteractiveSelf = false;
			base.OnBeginHide(instant);
		}

		protected override void Refresh()
		{
			// Order matters here: the striker, type and stack steps all read
			// workingBombardmentAftermathInfos, so the fetch has to run first.
			base.Refresh();
			this.FetchBombardmentsData();
			this.RefreshStrikerAndDamageType();
			this.RefreshStacks();
			this.RefreshPinState(false);
		}

		private void FetchBombardmentsData()
		{
			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			// Refills the reused buffer in place for this pin's pool index and the local empire's
			// index.
			GameUtils.MilitaryForce.FillBombardmentsAftermathInfosForSpecificEmpire(this.PresentationInfo.PoolAllocationIndex, empireIndex, ref this.workingBombardmentAftermathInfos);
		}

		private void RefreshStrikerAndDamageType()
		{
			// Only the first entry decides the striker and type, so this step relies on the fetch
			// producing at least one entry.
			ref BombardmentAftermathInfo firstAftermathInfo = ref this.workingBombardmentAftermathInfos.Data[0];
			// The striker is masked only when the strike was stealthy and the local empire is not
			// the striker, so the local empire always sees its own stealthy strikes.
			bool isMasked = firstAftermathInfo.IsStealthy && firstAftermathInfo.StrikerEmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			this.strikerPlayerIcon.Texture = GameUtils.GetEmpireIcon(firstAftermathInfo.StrikerEmpireIndex, ArmyFlags.None, isMasked);
			this.strikerPlayerIcon.Color = GameUtils.GetEmpireColor(firstAftermathInfo.StrikerEmpireIndex, EmpireColor.Foreground, isMasked);
			UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(firstAftermathInfo.BombardmentType);
			UILabel damageTypeLabel = this.damageActionTypeLabel;
			// Without a mapper, the label shows an error text and the icon falls back to a white
			// texture.
			string damageTypeTitle = (enumUIMapper != null) ? enumUIMapper.Title : null;
			bool isTitleMissing = damageTypeTitle == null;
			if (isTitleMissing)
			{
				damageTypeTitle = Utils.TextUtils.ErrorText("Missing UIMapper");
			}
			damageTypeLabel.Text = damageTypeTitle;
			this.damageActionTypeIcon.Texture = (((enumUIMapper != null) ? enumUIMapper.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Picto) : (UITexture?)null) ?? UITexture.White);
		}

		private void RefreshStacks()
		{
			int length = this.workingBombardmentAftermathInfos.Length;
			// A single aftermath shows no count and no stack. Stack item i is shown while i <
			// length - 1. With 3 aftermaths, items 0 and 1 show. With 6, all three default items
			// show, because only that many exist.
			bool isStacked = length > 1;
			this.numberOfAftermathsLabel.UITransform.VisibleSelf = isStacked;
			this.stacksGroup.UITransform.VisibleSelf = isStacked;
			if (isStacked)
			{
				this.numberOfAftermathsLabel.Text = Utils.TextUtils.Localize("%BombardmentAftermathPinStackFormat", 1f, (float)length);
				int count = this.stackItems.Count;
				for (int i = 0; i < count; i++)
				{
					this.stackItems[i].VisibleSelf = (i < length - 1);
				}
			}
		}

		private void RefreshPinState(bool instant = false)
		{
			// Selection mode chooses between the reduce and expand animators, and ShouldShowLine
			// drives the pin line's visibility.
			BombardmentPinsConfig.Flags configFlags = base.GetPinsConfig<BombardmentPinsConfig>().ConfigFlags;
			bool isSelectionMode = BombardmentPinsConfig.ContainsFlags(configFlags, BombardmentPinsConfig.Flags.SelectionMode);
			AnimationUtils.PlayAnimatorIfNecessary(this.sizeReduceAnimator, this.sizeExpandAnimator, isSelectionMode, instant);
			this.pinLineShowable.UpdateVisibility(BombardmentPinsConfig.ContainsFlags(configFlags, BombardmentPinsConfig.Flags.ShouldShowLine), false);
		}

		private void PinButton_LeftClick(IUIButton button)
		{
			Action<BombardmentAftermathPin> leftClick = this.LeftClick;
			if (leftClick != null)
			{
				leftClick(this);
			}
		}

		/// <summary>
		/// A right click on the pin dismisses it, the same as either click on the dismiss button.
		/// </summary>
		private void PinButton_RightClick(IUIButton button)
		{
			Action<BombardmentAftermathPin> dismissPin = this.DismissPin;
			if (dismissPin != null)
			{
				dismissPin(this);
			}
		}

		private void DismissButton_RightClick(IUIButton button)
		{
			Action<BombardmentAftermathPin> dismissPin = this.DismissPin;
			if (dismissPin != null)
			{
				dismissPin(this);
			}
		}

		private void DismissButton_LeftClick(IUIButton button)
		{
			Action<BombardmentAftermathPin> dismissPin = this.DismissPin;
			if (dismissPin != null)
			{
				dismissPin(this);
			}
		}

		[SerializeField]
		private UITransform pinGroup;

		[Header("Stacks")]
		[SerializeField]
		private int numberOfStackItems = 3;

		[SerializeField]
		private UIAbstractImage strikerPlayerIcon;

		[SerializeField]
		private UIAbstractImage damageActionTypeIcon;

		[SerializeField]
		private UILabel damageActionTypeLabel;

		[SerializeField]
		private UILabel numberOfAftermathsLabel;

		[SerializeField]
		private UIButton pinButton;

		[SerializeField]
		private UIButton openPinButton;

		[SerializeField]
		private UIButton dismissButton;

		[SerializeField]
		private UITransform pinLine;

		[SerializeField]
		private UIShowable pinLineShowable;

		[SerializeField]
		private UITransform stacksGroup;

		[SerializeField]
		private UITransform stackSample;

		[Header("Animations")]
		[SerializeField]
		private UIAnimatorComponent sizeExpandAnimator;

		[SerializeField]
		private UIAnimatorComponent sizeReduceAnimator;

		[NonSerialized]
		private List<UITransform> stackItems = new List<UITransform>();

		[NonSerialized]
		private ListOfStruct<BombardmentAftermathInfo> workingBombardmentAftermathInfos = new ListOfStruct<BombardmentAftermathInfo>();
	}
}
