/*
 * Blocks input from chosen devices by subscribing filter handlers to the interaction service,
 * using a fixed pool of slots. A handle is a slot's index, and a slot is free while its device
 * mask is None. CreateFilter claims the first free slot and can subscribe it at once.
 * SetFilterActive subscribes or unsubscribes it later, and DestroyFilter unsubscribes it and frees
 * the slot. DoBindServices must bind the interaction service before any of these run, and shutdown
 * destroys every slot.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Interactions;
using Cyrotor.Mercury.Input;
using System;
using System.Collections;

namespace Cyrotor.Mercury.Interactions
{
	public class InteractionManager : Framework.Interactions.InteractionManager, IInputFilterService, IService
	{
		public struct InputFilter
		{
			public InputFilterDeviceMask DevicesToFilter;
			public InteractionID InteractionID;
			public ushort Group;
			public ushort Priority;

			public string InteractionName
			{
				get
				{
					return "Input Filter: " + DevicesToFilter.ToString();
				}
			}

			public bool IsAvailable
			{
				get
				{
					// A None mask marks the slot as free, which is why CreateFilter rejects a None
					// mask.
					return DevicesToFilter == InputFilterDeviceMask.None;
				}
			}

			public InteractionResponse InputFilterEmulationMessageHandler(ref Message message)
			{
				// Subtraction binds before the shift, so a value of 3 gives 1 << 2 = 4. The
				// message is handled only when that bit is in the mask.
				int messageDeviceMask = 1 << message.Parameter.UInt16_3 - 1;
				if ((DevicesToFilter & (InputFilterDeviceMask)messageDeviceMask) == 0)
				{
					return InteractionResponse.Unhandled;
				}
				return InteractionResponse.Handled;
			}
		}

		public const int InvalidFilterHandle = -1;
		private const int InputFilterArraySize = 16;

		private InputFilter[] inputFilters = new InputFilter[InputFilterArraySize];

		private IInteractionService interactionService;

		public int CreateFilter(InputFilterDeviceMask deviceInputsToBlock, ushort group, ushort priority, bool activate)
		{
			if (deviceInputsToBlock == InputFilterDeviceMask.None)
			{
				Diagnostics.LogError("Trying to add an input filter with no device to filter.");
				return InvalidFilterHandle;
			}

			for (int index = 0; index < InputFilterArraySize; index++)
			{
				if (inputFilters[index].IsAvailable)
				{
					inputFilters[index].DevicesToFilter = deviceInputsToBlock;
					inputFilters[index].Group = group;
					inputFilters[index].Priority = priority;
					if (activate)
					{
						// Creating the delegate boxes a copy of this slot, so the handler keeps
						// the mask set above.
						inputFilters[index].InteractionID = interactionService.Subscribe(inputFilters[index].InteractionName, inputFilters[index].InputFilterEmulationMessageHandler, inputFilters[index].Group, inputFilters[index].Priority);
					}
					return index;
				}
			}

			Diagnostics.LogError("There is no more input filter available. This should not happen. Make sure you are not trying to create a duplicate filter.");
			return InvalidFilterHandle;
		}

		public int DestroyFilter(int handle)
		{
			if (IsHandleInvalid(handle))
			{
				Diagnostics.LogError(string.Format("Trying to destroy input filter with invalid handle {0}.", handle));
				return InvalidFilterHandle;
			}

			// A slot that is already free is left alone, which lets DoShutdown call this on every
			// slot.
			if (inputFilters[handle].DevicesToFilter == InputFilterDeviceMask.None)
			{
				return InvalidFilterHandle;
			}

			// SetFilterActive treats InteractionID.Zero as not subscribed, so the ID that
			// Unsubscribe returns is stored back.
			inputFilters[handle].InteractionID = interactionService.Unsubscribe(inputFilters[handle].InteractionID);
			inputFilters[handle].DevicesToFilter = InputFilterDeviceMask.None;

			// Every path returns InvalidFilterHandle, which callers can store in place of the
			// handle they destroyed.
			return InvalidFilterHandle;
		}

		public void SetFilterActive(int handle, bool activate)
		{
			if (IsHandleInvalid(handle))
			{
				Diagnostics.LogError(string.Format("Trying to toggle input filter with invalid handle {0}.", handle));
				return;
			}
			// Taken by reference so the new InteractionID is written into the array slot, not into
			// a copy.
			ref InputFilter filter = ref inputFilters[handle];
			if (filter.InteractionID == InteractionID.Zero && activate)
			{
				filter.InteractionID = interactionService.Subscribe(filter.InteractionName, filter.InputFilterEmulationMessageHandler, filter.Group, filter.Priority);
			}
			else if (filter.InteractionID != InteractionID.Zero && !activate)
			{
				filter.InteractionID = interactionService.Unsubscribe(filter.InteractionID);
			}
		}

		private static bool IsHandleInvalid(int handle)
		{
			// Valid handles run from 0 to 15.
			return handle <= InvalidFilterHandle || handle >= InputFilterArraySize;
		}

		public override IEnumerator DoShutdown()
		{
			for (int index = 0; index < InputFilterArraySize; index++)
			{
				DestroyFilter(index);
			}

			inputFilters = null;
			interactionService = null;
			yield return base.DoShutdown();
		}

		protected override IEnumerator DoBindServices()
		{
			yield return base.DoBindServices();

			// The filter service is registered only after the interaction service is bound, since
			// every filter operation calls it.
			yield return Services.DoWaitForBindService<IInteractionService>((service) =>
			{
				interactionService = service;
			});

			Services.AddService<IInputFilterService>(this);
		}
	}
}
