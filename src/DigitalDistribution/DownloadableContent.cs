using System;
using Cyrotor.Framework.DigitalDistribution;

namespace Cyrotor.Mercury.DigitalDistribution
{
	/// <summary>
	/// One downloadable content pack the game knows: its number (the bit it takes in the session's
	/// downloadable-content masks), name, platform identifier, how it is shared in multiplayer, its
	/// kind and how the store shows it. <see cref="Accessibility"/> says whether the player has it
	/// installed, subscribed and activated, and whether the session shares it.
	/// </summary>
	public abstract class DownloadableContent
	{
		protected DownloadableContent(int number, StaticString name, DownloadableContentIdentifier downloadableContentIdentifier, bool dynamicActivationEnabled, DownloadableContentSharing sharing, DownloadableContentType type, DownloadableContentDisplayFlags displayFlags)
		{
			this.Number = number;
			this.Name = name;
			this.DownloadableContentIdentifier = downloadableContentIdentifier;
			this.DynamicActivationEnabled = dynamicActivationEnabled;
			this.Sharing = sharing;
			this.Type = type;
			this.DisplayFlags = displayFlags;
			this.Accessibility = DownloadableContentAccessibility.None;
			this.StoreUrl = string.Empty;
		}

		/// <summary>
		/// The pack's index; 1 &lt;&lt; Number is its bit in the downloadable-content masks.
		/// </summary>
		public int Number { get; private set; }

		public StaticString Name { get; private set; }

		/// <summary>
		/// The pack's identifier on the digital distribution platform.
		/// </summary>
		public DownloadableContentIdentifier DownloadableContentIdentifier { get; private set; }

		/// <summary>
		/// True when the player can activate and deactivate the pack while the game runs.
		/// </summary>
		public bool DynamicActivationEnabled { get; private set; }

		public DownloadableContentSharing Sharing { get; private set; }

		public DownloadableContentType Type { get; private set; }

		public DownloadableContentDisplayFlags DisplayFlags { get; private set; }

		/// <summary>
		/// Whether the pack is installed, subscribed, activated and shared; the service keeps it up
		/// to date.
		/// </summary>
		public DownloadableContentAccessibility Accessibility { get; set; }

		/// <summary>
		/// True when the pack is installed.
		/// </summary>
		public bool IsInstalled
		{
			get
			{
				return (this.Accessibility & DownloadableContentAccessibility.Installed) != 0;
			}
		}

		/// <summary>
		/// When the pack was released; packs ordered by release date are in number order.
		/// </summary>
		public DateTime ReleaseDate { get; protected set; }

		/// <summary>
		/// The pack's store page on the running platform, or empty.
		/// </summary>
		public string StoreUrl { get; protected set; }

		public override string ToString()
		{
			return string.Format("{0} #{1} ({2})", this.Name, this.Number, this.Accessibility);
		}
	}
}
