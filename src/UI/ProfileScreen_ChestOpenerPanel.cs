/*
 * Queues chest definitions and reveals them one at a time on a medal, resolving each definition's
 * avatar element reference to a displayable name. OpenChest enqueues and starts the sequence only
 * when the panel is not shown; after that the medal's VisibilityChange handler drives the queue: a
 * medal that finishes showing while more chests wait gets an auto-hide deadline that
 * SpecificUpdate checks each frame, and a medal that finishes hiding opens the next chest.
 * Keyboard or mouse-up input skips the current animation step or, on the last chest, hides the
 * panel. Definitions whose element cannot be resolved are logged and skipped.
 */
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class ProfileScreen_ChestOpenerPanel : UIShowable, ProfileOverviewPanel.IDroppableChestOpener
	{
		[SerializeField]
		private ProfileScreen_ChestMedal chestMedal;

		/// <summary>
		/// Measured in realtime seconds, since the deadline uses Time.realtimeSinceStartup.
		/// </summary>
		[SerializeField]
		[Tooltip("If multiple chests opened at once, this is the duration while the medal verso is visible.")]
		private float delayBeforeAutoHide = 1f;

		/// <summary>
		/// Pending chests; OpenNextChest removes the head when it starts showing one.
		/// </summary>
		private Queue<DroppableDefinition> queuedChests = new Queue<DroppableDefinition>();

		/// <summary>
		/// Auto-hide deadline for the medal; PositiveInfinity means none is pending.
		/// </summary>
		private float hideDate = float.PositiveInfinity;

		/// <summary>
		/// Null definitions are ignored; while the panel is shown, a new chest waits until the
		/// current medal finishes hiding.
		/// </summary>
		void ProfileOverviewPanel.IDroppableChestOpener.OpenChest(DroppableDefinition droppableDefinition)
		{
			if (!(droppableDefinition == null))
			{
				queuedChests.Enqueue(droppableDefinition);
				if (!base.Shown)
				{
					OpenNextChest();
				}
			}
		}

		public bool CatchInputEvent(ref InputEvent inputEvent)
		{
			if (!base.Shown)
			{
				return false;
			}
			// Consumes only keyboard and mouse-up events, and only while the panel is shown.
			if (inputEvent.IsKeyboardEvent || inputEvent.Type == InputEvent.EventType.MouseUp)
			{
				SkipCurrentStep();
				return true;
			}
			return false;
		}

		public override void SpecificUpdate()
		{
			base.SpecificUpdate();
			if (Time.realtimeSinceStartup >= hideDate)
			{
				// Resetting to infinity first makes the auto-hide fire once per deadline.
				hideDate = float.PositiveInfinity;
				chestMedal.Hide(false);
			}
		}

		protected override void Load()
		{
			base.Load();
			// Subscribed here and removed in Unload so the handler lives only while loaded.
			chestMedal.VisibilityChange += ChestMedal_VisibilityChange;
		}

		protected override void Unload()
		{
			chestMedal.Unbind();
			chestMedal.VisibilityChange -= ChestMedal_VisibilityChange;
			base.Unload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			chestMedal.Show(instant);
		}

		protected override void OnEndShow(bool instant)
		{
			base.OnEndShow(instant);
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			chestMedal.Hide(instant);
		}

		protected override void OnEndHide(bool instant)
		{
			base.OnEndHide(instant);
			chestMedal.Unbind();
		}

		/// <summary>
		/// Panel mid-animation jumps to fully shown; medal not fully in shows instantly; medal
		/// fully in hides the panel if no chest waits, else hides the medal instantly so the
		/// handler opens the next; medal animating out finishes instantly.
		/// </summary>
		private void SkipCurrentStep()
		{
			switch (base.Visibility)
			{
			case VisibilityState.Invisible:
				break;
			case VisibilityState.InAnimation:
				RequestShow(true);
				break;
			default:
				switch (chestMedal.Visibility)
				{
				case VisibilityState.Invisible:
				case VisibilityState.InAnimation:
					chestMedal.Show(instant: true);
					break;
				case VisibilityState.AnimatedIn:
					// Clearing the deadline stops SpecificUpdate from hiding the medal a second
					// time.
					hideDate = float.PositiveInfinity;
					if (queuedChests.Count == 0)
					{
						Hide(false);
					}
					else
					{
						chestMedal.Hide(instant: true);
					}
					break;
				case VisibilityState.OutAnimation:
					chestMedal.Hide(instant: true);
					break;
				}
				break;
			}
		}

		private void ChestMedal_VisibilityChange(UIAbstractShowable s, VisibilityState oldState, VisibilityState newState)
		{
			// With an empty queue no auto-hide is set, so the last medal stays until input hides
			// the panel.
			if (queuedChests.Count != 0)
			{
				if (newState == VisibilityState.AnimatedIn)
				{
					hideDate = Time.realtimeSinceStartup + delayBeforeAutoHide;
				}
				else if (newState == VisibilityState.AnimatedOut)
				{
					OpenNextChest();
				}
			}
		}

		private void OpenNextChest()
		{
			// Every caller enqueues or checks Count first, so the queue is not empty here.
			DroppableDefinition droppableDefinition = queuedChests.Dequeue();
			if (!TryGetAvatarElement(droppableDefinition.AvatarElementToUnlock, out DatatableElementWithByteKey avatarElement))
			{
				Diagnostics.LogWarning($"[ProfileScreen] Skipping droppable with key '{droppableDefinition.Key}' and avatarElementToUnlock '[{droppableDefinition.AvatarElementToUnlock.ElementPrefix}, {droppableDefinition.AvatarElementToUnlock.SubElementType}, {droppableDefinition.AvatarElementToUnlock.ElementKey}]'");
				// Unresolved chests are skipped by recursing to the next one; if none remain,
				// nothing new is shown.
				if (queuedChests.Count > 0)
				{
					OpenNextChest();
				}
			}
			else
			{
				chestMedal.BindRecto(droppableDefinition.Modifiers, null);
				chestMedal.BindVerso(avatarElement.Name);
				// The first chest shows the panel, whose OnBeginShow shows the medal; later chests
				// only re-show the medal.
				if (!base.Shown)
				{
					Show(false);
				}
				else
				{
					chestMedal.Show(false);
				}
			}
		}

		/// <summary>
		/// Dispatches on the element prefix: Body, Personality and BeardMorph match by key alone,
		/// Morph and Fragment also match the subtype, and every other prefix is logged and fails.
		/// </summary>
		private bool TryGetAvatarElement(DroppableDefinition.AvatarElementReference reference, out DatatableElementWithByteKey avatarElement)
		{
			avatarElement = null;
			AvatarManager.AvatarSlotPrefixes elementPrefix = reference.ElementPrefix;
			byte subElementType = reference.SubElementType;
			byte elementKey = reference.ElementKey;
			DatatableElementWithByteKey[] elementDefinitions;
			switch (elementPrefix)
			{
			case AvatarManager.AvatarSlotPrefixes.Body:
				elementDefinitions = AvatarManager.AvatarBodyDefinitions;
				return TryGetElementByKey(elementKey, elementDefinitions, out avatarElement);
			case AvatarManager.AvatarSlotPrefixes.Personality:
				elementDefinitions = AvatarManager.AvatarPersonalityDefinitions;
				return TryGetElementByKey(elementKey, elementDefinitions, out avatarElement);
			case AvatarManager.AvatarSlotPrefixes.BeardMorph:
				elementDefinitions = AvatarManager.AvatarBeardMorphDefinitions;
				return TryGetElementByKey(elementKey, elementDefinitions, out avatarElement);
			case AvatarManager.AvatarSlotPrefixes.Morph:
				return TryGetMorphByKey(elementKey, subElementType, AvatarManager.AvatarMorphDefinitions, out avatarElement);
			case AvatarManager.AvatarSlotPrefixes.Fragment:
				return TryGetFragmentByKey(elementKey, subElementType, AvatarManager.AvatarFragmentDefinitions, out avatarElement);
			case AvatarManager.AvatarSlotPrefixes.CostumAffinity:
			case AvatarManager.AvatarSlotPrefixes.Color:
			case AvatarManager.AvatarSlotPrefixes.Count:
				Diagnostics.LogError($"[ProfileScreen] Invalid droppable type: '{elementPrefix}' is not supported by the interface.");
				return false;
			default:
				Diagnostics.LogError($"[ProfileScreen] Unknown droppable type: '{elementPrefix}' is not handled.");
				return false;
			}
		}

		/// <summary>
		/// The subtype is cast to DepictionMorph and its Count value is rejected; otherwise returns
		/// the first definition matching both morph and key.
		/// </summary>
		private bool TryGetMorphByKey(byte key, byte subtype, AvatarMorphDefinition[] parts, out DatatableElementWithByteKey element)
		{
			element = null;
			Cyrotor.Mercury.Terrain.Avatar.DepictionMorph depictionMorph = (Cyrotor.Mercury.Terrain.Avatar.DepictionMorph)subtype;
			if (depictionMorph == Cyrotor.Mercury.Terrain.Avatar.DepictionMorph.Count)
			{
				return false;
			}
			int partCount = parts.Length;
			for (int i = 0; i < partCount; i++)
			{
				AvatarMorphDefinition avatarMorphDefinition = parts[i];
				if (avatarMorphDefinition.DepictionMorph == depictionMorph && avatarMorphDefinition.Key == key)
				{
					element = avatarMorphDefinition;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The subtype is cast to AvatarFragmentSlots and its Count value is rejected; otherwise
		/// returns the first definition matching both slot and key.
		/// </summary>
		private bool TryGetFragmentByKey(byte key, byte subtype, AvatarFragmentDefinition[] parts, out DatatableElementWithByteKey element)
		{
			element = null;
			Cyrotor.Mercury.Avatar.AvatarFragmentSlots avatarFragmentSlot = (Cyrotor.Mercury.Avatar.AvatarFragmentSlots)subtype;
			if (avatarFragmentSlot == Cyrotor.Mercury.Avatar.AvatarFragmentSlots.Count)
			{
				return false;
			}
			int partCount = parts.Length;
			for (int i = 0; i < partCount; i++)
			{
				AvatarFragmentDefinition avatarFragmentDefinition = parts[i];
				if (avatarFragmentDefinition.AvatarFragmentSlot == avatarFragmentSlot && avatarFragmentDefinition.Key == key)
				{
					element = avatarFragmentDefinition;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Linear search returning the first element with the key, or false with a null out value.
		/// </summary>
		private bool TryGetElementByKey(byte key, DatatableElementWithByteKey[] parts, out DatatableElementWithByteKey element)
		{
			element = null;
			int partCount = parts.Length;
			for (int i = 0; i < partCount; i++)
			{
				DatatableElementWithByteKey datatableElementWithByteKey = parts[i];
				if (datatableElementWithByteKey.Key == key)
				{
					element = datatableElementWithByteKey;
					return true;
				}
			}
			return false;
		}
	}
}
