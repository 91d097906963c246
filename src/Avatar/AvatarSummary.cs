using System;

namespace Cyrotor.Mercury.Avatar
{
	/// <summary>
	/// An avatar as byte keys, one per <see cref="AvatarManager.AllAvatarSlots"/> entry, stamped with
	/// the slot layout's version. A <see cref="Version"/> of 255 marks "no data" in the chat
	/// encoding. (The terrain's depiction summary, Cyrotor.Mercury.Terrain.Avatar.AvatarSummary, is
	/// another type: the avatar manager fills it from this one.)
	/// </summary>
	public struct AvatarSummary
	{
		public byte Version;

		public byte[] ElementKeyBySlots;

		/// <summary>
		/// Copies the summary into other without sharing the key array: other's array is reused when
		/// it has the same length, otherwise replaced. A null array here gives a null array there.
		/// </summary>
		public void CopyTo(ref AvatarSummary other)
		{
			other.Version = this.Version;
			if (this.ElementKeyBySlots == null)
			{
				other.ElementKeyBySlots = null;
				return;
			}

			if (other.ElementKeyBySlots == null || other.ElementKeyBySlots == this.ElementKeyBySlots || other.ElementKeyBySlots.Length != this.ElementKeyBySlots.Length)
			{
				other.ElementKeyBySlots = new byte[this.ElementKeyBySlots.Length];
			}

			Array.Copy(this.ElementKeyBySlots, other.ElementKeyBySlots, this.ElementKeyBySlots.Length);
		}
	}
}
