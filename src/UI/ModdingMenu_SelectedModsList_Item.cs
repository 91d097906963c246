/*
 * A list entry for one selected module: Bind attaches it to a module and a client, Refresh updates
 * its tooltip, buttons and drag flag, and clicks on remove or drag are forwarded to the client.
 * Dragging starts either from a drag gesture on the drag area or from a click on the drag button,
 * depending on a user setting. While a drag runs, left clicks stop being blocked on the drag area
 * and drag button, and both drag end callbacks block them again. Items sort by loading index.
 */
using System;
using System.Text;
using UnityEngine;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI {
	public class ModdingMenu_SelectedModsList_Item : UIShowable, IDraggedItem, IComparable<ModdingMenu_SelectedModsList_Item> {
		public interface IClient {
			void OnDragStart(ModdingMenu_SelectedModsList_Item item, ref Vector2 globalMousePosition);
			void OnRemoveClicked(ModdingMenu_SelectedModsList_Item item);
		}

		/// <summary>
		/// Left click and double click bits that are taken out of, then put back into,
		/// BlockedEvents around a drag.
		/// </summary>
		private static readonly UIEventBlockingMask LeftMouseEvents = UIEventBlockingMask.LeftClick | UIEventBlockingMask.LeftDoubleClick;
		/// <summary>
		/// Shared by every item and reused by Refresh to build the remove button tooltip.
		/// </summary>
		private static StringBuilder stringBuilder = new StringBuilder();

		[SerializeField]
		private ModdingMenu_ItemCompagnon compagnon;

		[SerializeField]
		private UIDragArea dragArea;

		[SerializeField]
		private UIButton dragButton;

		[SerializeField]
		private UIButton removeButton;

		[SerializeField]
		private UITooltip removeButtonTooltip;

		private ModdingMenu_SelectedModsList_Item.IClient client;

		/// <summary>
		/// When true, RefreshDragArea keeps the drag area non-interactive.
		/// </summary>
		private bool isDragDisabled;

		private StaticString runtimeModuleName = StaticString.Empty;

		/// <summary>
		/// Stays -1 until Refresh, and is reset by Unbind; CompareTo orders items by this value.
		/// </summary>
		private int runtimeModuleLoadingIndex = -1;

		UITransform IDraggedItem.ItemUITransform {
			get { return this.UITransform; }
		}

		void IDraggedItem.OnDragStarted(ref DragDropWindow.Data data) {
			this.dragArea.BlockedEvents &= ~LeftMouseEvents;
			this.dragButton.BlockedEvents &= ~LeftMouseEvents;
		}

		void IDraggedItem.OnDragUpdated(ref DragDropWindow.Data data) {
		}

		void IDraggedItem.OnDragCancelled(ref DragDropWindow.Data data) {
			this.dragArea.BlockedEvents |= LeftMouseEvents;
			this.dragButton.BlockedEvents |= LeftMouseEvents;
		}

		void IDraggedItem.OnDragCompleted(ref DragDropWindow.Data data) {
			this.dragArea.BlockedEvents |= LeftMouseEvents;
			this.dragButton.BlockedEvents |= LeftMouseEvents;
		}

		public StaticString RuntimeModuleName {
			get { return this.runtimeModuleName; }
		}

		public bool IsDragDisabled {
			get { return this.isDragDisabled; }
		}

		/// <summary>
		/// Stores only the name and client; the loading index and drag flag come later from
		/// Refresh.
		/// </summary>
		public void Bind(ref ModdingMenu.ModuleInfo moduleInfo, ModdingMenu_SelectedModsList client) {
			this.runtimeModuleName = moduleInfo.RuntimeModuleInfo.Name;
			this.client = client;

			this.compagnon.Bind(ref moduleInfo);
			this.UITransform.InteractiveSelf = true;
		}

		/// <summary>
		/// Resets identity fields so a pooled item keeps nothing from its previous module.
		/// </summary>
		public void Unbind() {
			this.UITransform.InteractiveSelf = false;

			compagnon.Unbind();

			this.client = null;
			this.runtimeModuleLoadingIndex = -1;
			this.runtimeModuleName = StaticString.Empty;
		}

		public void Refresh(ref ModdingMenu.ModuleInfo moduleInfo, bool isDragDisabled) {
			this.runtimeModuleLoadingIndex = moduleInfo.LoadingIndex;
			this.isDragDisabled = isDragDisabled;

			this.compagnon.Refresh(ref moduleInfo);

			this.RefreshDragArea();

			// Tooltip text is the localized toggle label followed by the translated failure text.
			stringBuilder.Clear();
			stringBuilder.Append(Utils.TextUtils.Localize("%ModdingMenuAllModItemSelectionToggleOn", false));
			FailureUtils.GenerateFailures<UIModdingFailureFlags>(moduleInfo.Failures).Translate(stringBuilder, true);
			this.removeButtonTooltip.Message = stringBuilder.ToString();

			// Remove works only when the module has no failures.
			this.removeButton.UITransform.InteractiveSelf = moduleInfo.Failures == UIModdingFailureFlags.None;
		}

		/// <summary>
		/// Item with loading index 2 against one with 5 gives a negative result, so List.Sort puts
		/// it first.
		/// </summary>
		int IComparable<ModdingMenu_SelectedModsList_Item>.CompareTo(ModdingMenu_SelectedModsList_Item other) {
			return this.runtimeModuleLoadingIndex.CompareTo(other.runtimeModuleLoadingIndex);
		}

		/// <summary>
		/// Buttons load before base.Load, and handlers are attached after it; Unload detaches the
		/// same three handlers.
		/// </summary>
		protected override void Load() {
			this.removeButton.LoadIfNecessary();
			this.dragArea.LoadIfNecessary();

			base.Load();

			this.removeButton.LeftClick += RemoveButton_LeftClick;
			this.dragArea.DragStart += DragArea_DragStart;
			this.dragButton.LeftClick += DragButton_LeftClick;
		}

		protected override void Unload() {
			this.removeButton.LeftClick -= RemoveButton_LeftClick;
			this.dragArea.DragStart -= DragArea_DragStart;
			this.dragButton.LeftClick -= DragButton_LeftClick;

			base.Unload();
		}

		protected override void OnVisibilityChanged(VisibilityState oldState, VisibilityState newState) {
			base.OnVisibilityChanged(oldState, newState);

			this.RefreshDragArea();
		}

		/// <summary>
		/// Interactive only when dragging is allowed and the item is fully Visible, so it also runs
		/// on every visibility change.
		/// </summary>
		private void RefreshDragArea() {
			this.dragArea.UITransform.InteractiveSelf = this.isDragDisabled == false && Visibility == VisibilityState.Visible;
		}

		private void RemoveButton_LeftClick(IUIButton source) {
			client.OnRemoveClicked(this);
		}

		/// <summary>
		/// Used when the click-to-move setting is off; the button path below covers it being on.
		/// </summary>
		private void DragArea_DragStart(IUIDragArea source, Vector2 cursorPosition) {
			if (SettingUtils.SettingService.ActivateDragDropMovementByClick == false) {
				client.OnDragStart(this, ref cursorPosition);
			}
		}

		private void DragButton_LeftClick(IUIButton source) {
			if (SettingUtils.SettingService.ActivateDragDropMovementByClick == true) {
				Vector2 globalMousePosition = InputUtils.GetUIGlobalMousePosition();
				client.OnDragStart(this, ref globalMousePosition);
			}
		}
	}
}
