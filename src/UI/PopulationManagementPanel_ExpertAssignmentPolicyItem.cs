/*
 * Shows one workplace type as a draggable icon inside the expert policy row and forwards drag
 * starts to its owning group. Depending on a user setting, a drag begins either from the drag
 * area's drag-start event or from a left click on the button. The group turns this off during a
 * drag through SetStartDragReactivity. A style tag marks the item while it is being dragged.
 */
namespace Cyrotor.Mercury.UI
{
	using Cyrotor.Mercury.Data.Simulation;
	using Cyrotor.Mercury.UI.Helpers;
	using Cyrotor.UI;
	using Cyrotor.UI.Interactables;
	using Cyrotor.UI.Renderers;
	using Cyrotor.UI.Windows;
	using UnityEngine;

	public class PopulationManagementPanel_ExpertAssignmentPolicyItem : UIComponent, IDraggedItem
	{
		#region Edior fields

		[SerializeField]
		private UIImage picto;

		[SerializeField]
		private UIImage pictoShadow;

		[SerializeField]
		private UIDragArea dragArea;

		[SerializeField]
		private UIButton dragButton;

		[SerializeField]
		private StyleAdditionalTagListeners styleTagsListeners;

		#endregion

		public WorkplaceTypes WorkplaceType
		{
			get
			{
				return this.workplaceTypes;
			}
		}

		public UITransform ItemUITransform
		{
			get
			{
				return this.UITransform;
			}
		}

		/// <summary>
		/// Falls back to no texture and white when the workplace type has no UI mapper; the shadow
		/// takes the same texture but keeps its own color.
		/// </summary>
		public void Bind(WorkplaceTypes workplaceType, PopulationManagementPanel_AssignmentPolicyGroup client)
		{
			this.workplaceTypes = workplaceType;
			this.client = client;

			UIMapper uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(workplaceType);

			UITexture texture = uiMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;

			this.picto.Texture = texture;
			this.picto.Color = uiMapper?.Color ?? Color.white;

			this.pictoShadow.Texture = texture;
			
			this.UITransform.VisibleSelf = true;
		}

		/// <summary>
		/// Hides the item and drops its group, so a drag-start event arriving afterwards would have
		/// no client to call.
		/// </summary>
		public void Unbind()
		{
			this.UITransform.VisibleSelf = false;
			this.client = null;
			this.workplaceTypes = WorkplaceTypes.None;
		}

		/// <summary>
		/// When reactive, the button uses the control's event blocking mask; when not, it blocks
		/// none.
		/// </summary>
		public void SetStartDragReactivity(bool state)
		{
			this.isStartDragReactive = state;

			this.dragButton.BlockedEvents = state ? UIControl.EventBlockingMask : UIEventBlockingMask.None;
		}

		#region IDraggedItem

		void IDraggedItem.OnDragStarted(ref DragDropWindow.Data data)
		{
			this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Dragging);
		}

		void IDraggedItem.OnDragUpdated(ref DragDropWindow.Data data)
		{
		}

		void IDraggedItem.OnDragCancelled(ref DragDropWindow.Data data)
		{
			this.styleTagsListeners.ClearTags();
		}

		void IDraggedItem.OnDragCompleted(ref DragDropWindow.Data data)
		{
			this.styleTagsListeners.ClearTags();
		}

		#endregion

		protected override void Load()
		{
			// The drag area is loaded before base.Load, and its event is subscribed after.
			this.dragArea.LoadIfNecessary();

			base.Load();

			this.dragArea.DragStart += this.DragArea_DragStart;
			this.dragButton.LeftClick += this.DragButton_LeftClick;

			this.styleTagsListeners.Reload();
		}

		protected override void Unload()
		{
			this.styleTagsListeners.Unload();

			// Handlers are removed before base.Unload, in reverse order of Load.
			this.dragButton.LeftClick -= this.DragButton_LeftClick;
			this.dragArea.DragStart -= this.DragArea_DragStart;

			base.Unload();
		}

		private void DragArea_DragStart(IUIDragArea source, Vector2 mousePosition)
		{
			// The drag-start path is used only when click-to-move is off; DragButton_LeftClick
			// covers the opposite case.
			if(this.isStartDragReactive && !SettingUtils.ActivateDragDropMovementByClick)
			{
				this.client.OnDragStart(this, mousePosition);
			}
		}

		private void DragButton_LeftClick(IUIButton source)
		{
			if(this.isStartDragReactive && SettingUtils.ActivateDragDropMovementByClick)
			{
				this.client.OnDragStart(this, InputUtils.GetUIGlobalMousePosition());
			}
		}

		#region Fields

		private PopulationManagementPanel_AssignmentPolicyGroup client;

		private WorkplaceTypes workplaceTypes = WorkplaceTypes.None;

		private bool isStartDragReactive = true;

		#endregion
	}
}
