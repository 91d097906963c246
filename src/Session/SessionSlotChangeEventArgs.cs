/*
 * Carries what change happened to a session slot and which slot it was; both are fixed at
 * construction.
 */
using System;

namespace Cyrotor.Mercury.Session
{
	public class SessionSlotChangeEventArgs : EventArgs
	{
		public SessionSlotChangeEventArgs(SessionSlotChangeAction action, SessionSlot slot)
		{
			this.Action = action;
			this.Slot = slot;
		}

		public SessionSlotChangeAction Action { get; private set; }
		public SessionSlot Slot { get; private set; }
	}
}
