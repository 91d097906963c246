/*
 * Adds an activation toggle to a lobby maps-list item. A map is activable only when its terrain
 * save has no validation failures and between 2 and 10 empires. The toggle's state and
 * interactivity, and the Activable and Activated style tags, are all recomputed from that rule and
 * the stored isActivated flag. Select sets the flag from outside, while a toggle switch first
 * notifies the client, then stores the new state and refreshes.
 */
using Cyrotor;
using Cyrotor.Graphics.Maps;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Texts;
using UnityEngine;
using Cyrotor.Mercury.Terrain;

namespace Cyrotor.Mercury.UI
{
	public class LobbyScreen_MapsList_Item : MapsList_Item<LobbyScreen_MapsList_Item.IClient>
	{
		public new interface IClient : MapsList_Item<LobbyScreen_MapsList_Item.IClient>.IClient
		{
			void OnSelectionRequested(LobbyScreen_MapsList_Item item, bool activate);
		}

		private static readonly StaticString ActivatedTag = new StaticString("Activated");

		private static readonly StaticString ActivableTag = new StaticString("Activable");

		[Header("Activation Mechanism")]
		private bool isActivated;

		[Tooltip("Optional")]
		[SerializeField]
		private UIToggle activateToggle;

		[Tooltip("Optional")]
		[SerializeField]
		private UITooltip activateToggleTooltip;

		[Space]
		[Header("Style")]
		[SerializeField]
		private StyleAdditionalTagListeners styleTagsListeners;

		public void Select(bool isSelected)
		{
			isActivated = isSelected;
			RefreshActivationMechanism();
		}

		public override void Refresh()
		{
			base.Refresh();
			// Runs after base.Refresh so activation is recomputed from the terrain save descriptor
			// as it stands after the base update.
			RefreshActivationMechanism();
		}

		protected override void Load()
		{
			activateToggle.LoadIfNecessary();
			base.Load();
			styleTagsListeners.Reload();
			activateToggle.Switch += ActivateToggle_Switch;
		}

		protected override void Unload()
		{
			activateToggle.Switch -= ActivateToggle_Switch;
			styleTagsListeners.Unload();
			base.Unload();
		}

		private void RefreshActivationMechanism()
		{
			MapValidationFailureFlags failureFlags = TerrainSaveDescriptor.FailureFlags;
			// Example: one or eleven empires, or any failure flag, gives false; two empires with
			// no flags gives true.
			bool isActivable = failureFlags == MapValidationFailureFlags.None && TerrainSaveDescriptor.EmpiresCount >= 2 && TerrainSaveDescriptor.EmpiresCount <= 10;
			// Tags are cleared and rebuilt on every refresh so a tag from an earlier state never
			// lingers, and ApplyTags pushes only the final set.
			styleTagsListeners.ClearTags();
			if (isActivable)
			{
				styleTagsListeners.AddTag(ActivableTag);
			}
			if (isActivated)
			{
				styleTagsListeners.AddTag(ActivatedTag);
			}
			styleTagsListeners.ApplyTags();
			activateToggle.UITransform.InteractiveSelf = isActivable;
			// An item flagged as activated that is no longer activable shows the toggle off, but
			// isActivated keeps its value, so the toggle turns back on if the map becomes valid
			// again.
			activateToggle.State = isActivable && isActivated;
		}

		private void ActivateToggle_Switch(IUIToggle source, bool state)
		{
			// The client is notified before isActivated is updated, so during the callback the
			// field still holds the previous state.
			Client?.OnSelectionRequested(this, state);
			isActivated = state;
			RefreshActivationMechanism();
		}
	}
}
