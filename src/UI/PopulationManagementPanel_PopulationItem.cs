/*
 * One population item: a labelled block standing for a batch of people, whose hover, drag and
 * click events are forwarded by index to the owning assignation row held in Client. The row fills
 * it with Refresh, turns it into an empty placeholder with Refresh(index), or empties it with
 * Clear. It drives its look through SetState, which maps each state to style tags.
 */
using System;
using UnityEngine;

using Cyrotor;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles;
using Cyrotor.Wwise.Audio;

using Cyrotor.Mercury.UI.Helpers;


namespace Cyrotor.Mercury.UI
{
	public class PopulationManagementPanel_PopulationItem : UIComponent
	{
		public enum States
		{
			Default,
			Disabled,
			Hovered,
			Selected,
			SelectedHovered,
			Dragged,

			Count
		}

		/// <summary>
		/// Set by the row when it reserves items and nulled on Unbind. The event handlers call it
		/// without a null check.
		/// </summary>
		[NonSerialized] public PopulationManagementPanel_PopulationAssignationItem Client;

		/// <summary>
		/// The Default entry has no tags, and Dragged reuses the Disabled tag.
		/// </summary>
		public static readonly StaticString[][] StyleTagsPerState;

		[SerializeField]
		private CustomBackgroundWidget background = null;
		[SerializeField]
		private UILabel countLabel = null;

		[SerializeField] private UIDragArea dragArea = null;
		[SerializeField] private UIButton dragButton = null;

		[SerializeField]
		private StyleAdditionalTagListeners styleTagListeners;
		private States state;

		private int index = -1;
		/// <summary>
		/// -1 after Clear, 0 for a placeholder, otherwise the batch size. The row groups items by
		/// this value and refuses to drag a 0.
		/// </summary>
		private int count = -1;

		public int Count
		{
			get { return this.count; }
		}

		static PopulationManagementPanel_PopulationItem()
		{
			StyleTagsPerState = new StaticString[(int)States.Count][];

			StyleTagsPerState[0] = null;
			StyleTagsPerState[(int)States.Disabled] = new StaticString[] { new StaticString("Disabled") };
			StyleTagsPerState[(int)States.Hovered] = new StaticString[] { new StaticString("Hovered") };
			StyleTagsPerState[(int)States.Dragged] = new StaticString[] { new StaticString("Disabled") };
			StyleTagsPerState[(int)States.Selected] = new StaticString[] { new StaticString("Selected") };
			StyleTagsPerState[(int)States.SelectedHovered] = new StaticString[] { new StaticString("Selected"), new StaticString("Hovered") };
		}

		public void Refresh(int count, int index, Color color)
		{
			this.index = index;
			this.count = count;

			this.background.HighlightColor = color;
			this.countLabel.Text = count.ToString();
		}

		public void Refresh(int index)
		{
			this.index = index;
			this.count = 0;

			this.background.HighlightColor = Color.clear;
		}

		public void Clear()
		{
			this.index = -1;
			this.count = -1;
		}

		/// <summary>
		/// Does nothing when the state is unchanged, so instant only matters on a real change.
		/// </summary>
		public void SetState(States value, bool instant)
		{
			if (this.state != value)
			{
				this.state = value;
				this.RefreshStyleTags(instant);
			}
		}

		// - Animation
		protected override void Load()
		{
			// The drag area and button are loaded before base.Load, and the four handlers are
			// attached afterwards. Unload detaches the same four.
			this.dragArea.LoadIfNecessary();
			this.dragButton.LoadIfNecessary();

			base.Load();

			this.dragArea.MouseEnter += this.DragArea_MouseEnter;
			this.dragArea.MouseLeave += this.DragArea_MouseLeave;
			this.dragArea.DragStart += this.DragArea_DragStart;
			this.dragButton.LeftClick += this.DragButton_LeftClick;
			this.styleTagListeners.Reload();
		}
		protected override void Unload()
		{
			this.styleTagListeners.Unload();
			this.dragArea.MouseEnter -= this.DragArea_MouseEnter;
			this.dragArea.MouseLeave -= this.DragArea_MouseLeave;
			this.dragArea.DragStart -= this.DragArea_DragStart;
			this.dragButton.LeftClick -= this.DragButton_LeftClick;

			base.Unload();
		}

		private void RefreshStyleTags(bool instant)
		{
			this.styleTagListeners.SetTags(StyleTagsPerState[(int)this.state], instant);
		}

		// - Drag logic
		private void DragArea_MouseEnter(IUIControl source, Vector2 mousePosition)
		{
			this.Client.PopulationItem_MouseEnter(this.index);
		}

		private void DragArea_MouseLeave(IUIControl source, Vector2 mousePosition)
		{
			this.Client.PopulationItem_MouseLeave(this.index);
		}

		private void DragArea_DragStart(IUIDragArea source, Vector2 mousePosition)
		{
			this.Client.PopulationItem_DragStart(this.index, mousePosition);
		}

		private void DragButton_LeftClick(IUIButton button)
		{
			this.Client.PopulationItem_LeftClick(this.index);
		}
	}
}
