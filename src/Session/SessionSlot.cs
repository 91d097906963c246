/*
 * Holds one lobby slot's settings and replicates them between peers as Patch values. Setters mark
 * the slot dirty. Commit turns pending changes into a Patch with a bumped revision. Update applies
 * a received Patch only when its index matches and its revision is newer, then resolves the
 * assigned member from the session by network identifier.
 */
using System;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Persona;
using static Cyrotor.Mercury.UI.Utils;
using Cyrotor.Framework.Networking;
using UnityEngine;

namespace Cyrotor.Mercury.Session
{
	public class SessionSlot
	{
		public SessionSlot(int index)
		{
			Index = index;
		}

		/// <summary>
		/// Set through Assign or Update; null means no member holds the slot, which is what IsHuman
		/// reports.
		/// </summary>
		public Member AssignedUser { get; private set; }

		/// <summary>
		/// Like most setters here, this marks the slot dirty even when the value is unchanged; only
		/// UserName and BannerOrnament compare first.
		/// </summary>
		public AvatarSummary AvatarSummary
		{
			get
			{
				return this.avatarSummary;
			}
			set
			{
				this.avatarSummary = value;
				this.isDirty = true;
			}
		}

		public int ColorIndex
		{
			get
			{
				return this.colorIndex;
			}
			set
			{
				this.colorIndex = value;
				this.isDirty = true;
			}
		}

		public StaticString EmpireSymbol
		{
			get
			{
				return this.empireSymbol;
			}
			set
			{
				this.empireSymbol = value;
				this.isDirty = true;
			}
		}

		public int DownloadableContents
		{
			get
			{
				return this.downloadableContents;
			}
			set
			{
				this.downloadableContents = value;
				this.isDirty = true;
			}
		}

		public StaticString FactionName
		{
			get
			{
				return this.factionName;
			}
			set
			{
				this.factionName = value;
				this.isDirty = true;
			}
		}

		public StaticString GameDifficulty
		{
			get
			{
				return this.gameDifficulty;
			}
			set
			{
				this.gameDifficulty = value;
				this.isDirty = true;
			}
		}

		public int Index { get; internal set; }

		public bool IsHuman
		{
			get
			{
				return this.AssignedUser != null;
			}
		}

		public bool IsLocked
		{
			get
			{
				return this.isLocked;
			}
			set
			{
				this.isLocked = value;
				this.isDirty = true;
			}
		}

		public bool IsAlive
		{
			get
			{
				return this.isAlive;
			}
			set
			{
				this.isAlive = value;
				this.isDirty = true;
			}
		}

		public bool IsReady
		{
			get
			{
				return this.isReady;
			}
			set
			{
				this.isReady = value;
				this.isDirty = true;
			}
		}

		public PersonaSummary PersonaSummary
		{
			get
			{
				return this.personaSummary;
			}
			set
			{
				this.personaSummary = value;
				this.isDirty = true;
			}
		}

		public string UserName
		{
			get
			{
				return this.username;
			}
			set
			{
				// Assigning the same name is ignored, so the slot is not marked dirty.
				if (this.username == value)
				{
					return;
				}
				this.username = value;
				this.isDirty = true;
			}
		}

		public StaticString BannerOrnament
		{
			get
			{
				return this.bannerOrnament;
			}
			set
			{
				if (this.bannerOrnament == value)
				{
					return;
				}
				this.bannerOrnament = value;
				this.isDirty = true;
			}
		}

		/// <summary>
		/// Marks the slot dirty so the new member goes out with the next Commit, where the patch
		/// carries the member's lobby network identifier.
		/// </summary>
		public void Assign(Member member)
		{
			this.AssignedUser = member;
			this.isDirty = true;
		}

		/// <summary>
		/// Returns false with a default patch when nothing changed, unless IgnoreDirtyFlag forces a
		/// patch anyway. The revision is bumped before the patch is built: a dirty slot at revision
		/// 3 yields a patch with Revision 4 and its dirty flag is cleared.
		/// </summary>
		internal bool Commit(out SessionSlot.Patch patch, SessionSlotCommitOptions options = SessionSlotCommitOptions.None)
		{
			patch = default(SessionSlot.Patch);
			if (!this.isDirty && (options & SessionSlotCommitOptions.IgnoreDirtyFlag) != SessionSlotCommitOptions.IgnoreDirtyFlag)
			{
				return false;
			}
			this.revision += 1U;
			this.isDirty = false;
			patch = new SessionSlot.Patch(this);
			return true;
		}

		/// <summary>
		/// Rejects, with a warning, patches for another index or whose revision is not newer: at
		/// local revision 4, a patch with Revision 4 is dropped and one with Revision 5 is applied,
		/// leaving the slot at revision 5.
		/// </summary>
		internal bool Update(SessionSlot.Patch patch, global::Cyrotor.Mercury.Session.Session session)
		{
			if (patch.Index != this.Index)
			{
				global::Cyrotor.Diagnostics.LogWarning("Session slot patch index mismatch ({0} != {1}).", new object[]
				{
					patch.Index,
					this.Index
				});
				return false;
			}
			if (patch.Revision <= this.revision)
			{
				global::Cyrotor.Diagnostics.LogWarning("Session slot patch revision is behind local slot revision ({0} <= {1})", new object[]
				{
					patch.Revision,
					this.revision
				});
				return false;
			}
			// Fields are copied and the slot marked dirty before the member lookup, so they stay
			// applied even when the lookup fails and false is returned.
			patch.ApplyOn(this);
			// A zero identifier means the sender had no assigned member, so the local slot's
			// member is cleared too.
			if (patch.NetworkIdentifier != NetworkIdentifier.Zero)
			{
				Member assignedUser;
				if (!session.TryGetMember(patch.NetworkIdentifier, out assignedUser))
				{
					global::Cyrotor.Diagnostics.LogWarning("Session member (with NetworkIdentifier: " + patch.NetworkIdentifier.ToString() + ") was not found.");
					this.AssignedUser = null;
					return false;
				}
				if (this.AssignedUser != assignedUser)
				{
					this.AssignedUser = assignedUser;
				}
			}
			else if (this.AssignedUser != null)
			{
				this.AssignedUser = null;
			}
			this.UserName = patch.UserName;
			return true;
		}

		private AvatarSummary avatarSummary;

		private int colorIndex;

		private int downloadableContents;

		private StaticString factionName;

		private Cyrotor.StaticString gameDifficulty;

		/// <summary>
		/// Slots start alive; every other flag starts false.
		/// </summary>
		private bool isAlive = true;

		private bool isDirty;

		private bool isLocked;

		private bool isReady;

		private PersonaSummary personaSummary;

		/// <summary>
		/// Incremented by each successful Commit and overwritten by applied patches; Update
		/// compares incoming revisions against it.
		/// </summary>
		private uint revision;

		private string username;

		private Cyrotor.StaticString empireSymbol;

		private Cyrotor.StaticString bannerOrnament;

		/// <summary>
		/// Flat copy of a slot for sending: StaticString fields travel as strings and the member as
		/// its network identifier, NetworkIdentifier.Zero when none.
		/// </summary>
		public struct Patch
		{
			public Patch(SessionSlot slot)
			{
				this.Index = slot.Index;
				this.IsLocked = slot.isLocked;
				this.IsAlive = slot.isAlive;
				this.IsReady = slot.isReady;
				this.AvatarFragments = slot.avatarSummary.ElementKeyBySlots;
				this.ColorIndex = slot.colorIndex;
				this.DownloadableContents = slot.downloadableContents;
				this.FactionName = slot.factionName.ToString();
				this.GameDifficulty = slot.gameDifficulty.ToString();
				this.PersonaSummary = slot.personaSummary;
				this.UserName = slot.UserName;
				this.EmpireSymbol = slot.empireSymbol.ToString();
				this.BannerOrnament = slot.bannerOrnament.ToString();
				this.Revision = slot.revision;
				this.NetworkIdentifier = ((slot.AssignedUser != null) ? slot.AssignedUser.LobbyMember.NetworkIdentifier : NetworkIdentifier.Zero);
			}

			/// <summary>
			/// Writes every field back, including Revision, and marks the slot dirty; the assigned
			/// member is left for Update to resolve.
			/// </summary>
			public void ApplyOn(SessionSlot slot)
			{
				slot.isDirty = true;
				slot.isLocked = this.IsLocked;
				slot.isAlive = this.IsAlive;
				slot.isReady = this.IsReady;
				slot.avatarSummary.ElementKeyBySlots = this.AvatarFragments;
				slot.colorIndex = this.ColorIndex;
				slot.downloadableContents = this.DownloadableContents;
				slot.factionName = new StaticString(this.FactionName);
				slot.GameDifficulty = new StaticString(this.GameDifficulty);
				slot.personaSummary = this.PersonaSummary;
				slot.UserName = this.UserName;
				slot.empireSymbol = new StaticString(this.EmpireSymbol);
				slot.bannerOrnament = new StaticString(this.BannerOrnament);
				slot.revision = this.Revision;
			}

			public int Index;

			public bool IsLocked;

			public bool IsAlive;

			public bool IsReady;

			public byte[] AvatarFragments;

			public int ColorIndex;

			public int DownloadableContents;

			public string FactionName;

			public string GameDifficulty;

			public PersonaSummary PersonaSummary;

			public string UserName;

			public string EmpireSymbol;

			public string BannerOrnament;

			public uint Revision;

			public NetworkIdentifier NetworkIdentifier;
		}
	}
}
