/*
 * Builds and manages one titled category table of avatar setting items in the editor. Bind asks
 * the window for pooled items and binds each allowed part that passes the display filters or is
 * currently selected, recording the selected one. Unbind walks the list backwards, detaching hover
 * forwarding, returning each item to the window and unbinding it. The group also serves as each
 * item's IAvatarEditorSettingGroup, keeping one selection at a time. It resizes its own height to
 * follow the items table.
 */
using DataUtils = Cyrotor.Mercury.UI.Helpers.DataUtils;
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	using Cyrotor.Mercury.Avatar;
	using Cyrotor.Mercury.Data;
	using Cyrotor.Mercury.PlayerProfile;

	using Cyrotor.UI;
	using Cyrotor.UI.Binding;
	using Cyrotor.UI.Text;
	using Cyrotor.UI.Renderers;

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using UnityEngine;


	public class AvatarEditorSettingItemGroup : UIComponent, IAvatarEditorSettingGroup
	{
		[SerializeField]
		private UITransform settingItemsTable;

		[SerializeField]
		private UITransform separator;

		[SerializeField]
		private UILabel tableTitle;

		private IAvatarEditorWindow client;

		/// <summary>
		/// Set at the end of Bind so that Unbind returns early when nothing was bound.
		/// </summary>
		private bool bound;

		private List<AvatarEditorSettingItem> settingItems = new List<AvatarEditorSettingItem>();
		public AvatarEditorSettingItem SelectedSettingItem { get; private set; }
		/// <summary>
		/// A cached read-only view over settingItems. Bind and Unbind reset it to null, and
		/// SettingItems rebuilds it when next asked.
		/// </summary>
		private ReadOnlyCollection<AvatarEditorSettingItem> readOnlySettingItems;
		public ReadOnlyCollection<AvatarEditorSettingItem> SettingItems
		{
			get
			{
				if (this.readOnlySettingItems == null)
				{
					this.readOnlySettingItems = this.settingItems.AsReadOnly();
				}
				return this.readOnlySettingItems;
			}
		}
		public event Action<bool, AvatarEditorSettingItem> OnItemMouseHoverStateChange;

		public void Bind(AvatarManager.AvatarPartInfo[] allowedAvatarParts, AvatarEditorSettingCategory category, DatatableElementWithByteKey selectedSetting, int index, IAvatarEditorWindow client, bool stamped, bool unlockedOnly)
		{
			this.client = client;

			UIMapper uiMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(category);

			this.tableTitle.Text = uiMapper?.Title ?? Utils.TextUtils.ErrorText(category.ToString());

			// Color categories get swatch items from the window pool instead of image items.
			bool isColor = OutgameUtils.PlayerProfile.IsAvatarEditorColorCategory(category);

			this.readOnlySettingItems = null;
			this.settingItems.Clear();

			for (int avatarPartIndex = 0; avatarPartIndex < allowedAvatarParts.Length; avatarPartIndex++)
			{
				ref AvatarManager.AvatarPartInfo avatarPart = ref allowedAvatarParts[avatarPartIndex];
				// Selection is matched by key. The currently equipped setting is therefore bound
				// even when a filter below rejects it.
				bool selected = selectedSetting.Key == avatarPart.Element.Key;
				bool display = true;

				// We don't display hidden settings.
				if((avatarPart.FailureFlags & AvatarPartFailureFlags.Hidden) != 0)
					display = false;
				
				// We don't display settings that can't be equiped with on the current content install
				if ((avatarPart.FailureFlags & AvatarPartFailureFlags.SettingOutdatedForInstall) != 0)
					display = false;
				
				// Limit to the list of avatars equipable with the current install
				if (unlockedOnly && ((avatarPart.FailureFlags & AvatarPartFailureFlags.Locked) != 0))
					display = false;

				// Skip missing mappers
				var mapper = DataUtils.GetUIMapper<AvatarEditorSettingUIMapper>(avatarPart.Element.Name);
				if (mapper == null)
					display = false;

				// Example: a locked part, with unlockedOnly true, that is the selected setting is
				// still created, so SelectedSettingItem points at it. It is then made invisible
				// and gets no hover forwarding.
				if (display || selected)
				{
					AvatarEditorSettingItem settingItem = this.client.GetOrCreateSettingItem(isColor, this.settingItemsTable);
					settingItem.Bind(this.client, this, ref avatarPart, mapper, selected, stamped);
					this.settingItems.Add(settingItem);

					// If several parts match the selected key, the last one bound becomes
					// SelectedSettingItem.
					if (settingItem.Toggle.State)
						this.SelectedSettingItem = settingItem;
					
					if(!display)
					{
						settingItem.UITransform.VisibleSelf = false;
					}
					else
					{
						// Adds the group's handlers as they stand now. Handlers subscribed to the
						// group later are not forwarded to items that are already bound.
						settingItem.OnMouseHoverStateChange += this.OnItemMouseHoverStateChange;							
					}
				}				
			}

			// The first table, at index 0, has no separator above it.
			this.separator.VisibleSelf = index > 0;

			if(stamped)
			{
				this.Stamp.AddTag(new Cyrotor.StaticString(category.ToString()));
			}

			this.bound = true;
		}

		public void Unbind()
		{
			if (!this.bound) return;

			this.Stamp.ClearTags();

			this.bound = false;
			this.SelectedSettingItem = null;

			// Iterates backwards so that RemoveAt does not shift items that are still to be
			// visited.
			for (int index = this.settingItems.Count - 1; index >= 0; index--)
			{
				var settingItem = this.settingItems[index];

				settingItem.OnMouseHoverStateChange -= this.OnItemMouseHoverStateChange;

				this.client.ReleaseSettingItem(settingItem);
				settingItem.Unbind();
				this.settingItems.RemoveAt(index);
			}

			this.readOnlySettingItems = null;

			this.client = null;
		}

		/// <summary>
		/// Called by an item when its toggle switches. It turns off the previously selected toggle
		/// before recording the new item.
		/// </summary>
		public void ChangeSetting(AvatarEditorSettingItem settingItem)
		{
			if (this.SelectedSettingItem != null)
				this.SelectedSettingItem.Toggle.State = false;

			this.SelectedSettingItem = settingItem;
		}

		protected override void Load()
		{
			settingItemsTable.LoadIfNecessary();

			base.Load();

			settingItemsTable.PositionOrSizeChange += SettingItemsTable_PositionOrSizeChange;
		}

		protected override void Unload()
		{
			settingItemsTable.PositionOrSizeChange -= SettingItemsTable_PositionOrSizeChange;

			base.Unload();
		}

		/// <summary>
		/// Only size changes matter. The group takes the table's height so the surrounding layout
		/// grows or shrinks with the number of items.
		/// </summary>
		private void SettingItemsTable_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
		{
			if(sizeChanged)
			{
				this.UITransform.Height = this.settingItemsTable.Height;
			}
		}
	}
}
