/*
 * Keeps one instance of each concrete, parameterless-constructible content type and answers flag
 * lookups and changes on those instances. DoBindServices finds the types by reflection over the
 * assembly that declares DownloadableContent, sorts them by Number, reads the platform and only
 * then registers this manager. Every lookup and enumeration first calls ReadPlatformIfNeeded, so
 * the flags are read again whenever the framework's service instance changes. Flags are changed in
 * place on the shared content objects. A re-read rebuilds only the Available bits, so other bits
 * carry over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Cyrotor.Framework;
using Cyrotor.Framework.DigitalDistribution;

namespace Cyrotor.Mercury.DigitalDistribution
{
	/// <summary>
	/// Holds the game's downloadable contents (one of each <see cref="DownloadableContent"/> type
	/// of the game) and their accessibility, read from the platform's digital distribution client:
	/// a content is installed and subscribed when the client says so, and activated with it. The
	/// flags can then be added and removed (activation, sharing). Without a client, nothing is
	/// installed.
	/// </summary>
	public class DownloadableContentManager : Manager, Cyrotor.Mercury.DigitalDistribution.IDownloadableContentService, IService, IEnumerable<DownloadableContent>, IEnumerable
	{
		/// <summary>
		/// Empty until DoBindServices fills it, so lookups made before binding find nothing and
		/// report None.
		/// </summary>
		private readonly List<DownloadableContent> downloadableContents = new List<DownloadableContent>();

		/// <summary>
		/// The service seen at the last reading, possibly null; it is compared by reference, so
		/// binding or removing a client forces a re-read.
		/// </summary>
		private Cyrotor.Framework.DigitalDistribution.IDownloadableContentService platformService;

		/// <summary>
		/// Needed because platformService starts null: without this flag, a first call with no
		/// client would match and skip the first reading.
		/// </summary>
		private bool hasReadPlatform;

		/// <summary>
		/// An unknown identifier returns None, which looks the same as a known content with no
		/// flags set.
		/// </summary>
		public DownloadableContentAccessibility AddAccessibility(DownloadableContentIdentifier downloadableContentIdentifier, DownloadableContentAccessibility accessibility)
		{
			DownloadableContent downloadableContent;
			if (!this.TryGetValue(downloadableContentIdentifier, out downloadableContent))
			{
				return DownloadableContentAccessibility.None;
			}

			downloadableContent.Accessibility |= accessibility;
			return downloadableContent.Accessibility;
		}

		/// <summary>
		/// Clears only the given bits: removing Activated from Installed|Subscribed|Activated
		/// leaves Installed|Subscribed.
		/// </summary>
		public DownloadableContentAccessibility RemoveAccessibility(DownloadableContentIdentifier downloadableContentIdentifier, DownloadableContentAccessibility accessibility)
		{
			DownloadableContent downloadableContent;
			if (!this.TryGetValue(downloadableContentIdentifier, out downloadableContent))
			{
				return DownloadableContentAccessibility.None;
			}

			downloadableContent.Accessibility &= ~accessibility;
			return downloadableContent.Accessibility;
		}

		public DownloadableContentAccessibility GetAccessibility(DownloadableContentIdentifier downloadableContentIdentifier)
		{
			DownloadableContentAccessibility accessibility;
			this.TryGetAccessibility(downloadableContentIdentifier, out accessibility);
			return accessibility;
		}

		public bool TryGetAccessibility(DownloadableContentIdentifier downloadableContentIdentifier, out DownloadableContentAccessibility accessibility)
		{
			DownloadableContent downloadableContent;
			if (!this.TryGetValue(downloadableContentIdentifier, out downloadableContent))
			{
				accessibility = DownloadableContentAccessibility.None;
				return false;
			}

			accessibility = downloadableContent.Accessibility;
			return true;
		}

		public bool IsInstalled(DownloadableContentIdentifier downloadableContentIdentifier)
		{
			return (this.GetAccessibility(downloadableContentIdentifier) & DownloadableContentAccessibility.Installed) != 0;
		}

		/// <summary>
		/// Looks up by Number rather than identifier and defers to the content's own IsInstalled
		/// instead of the Installed flag.
		/// </summary>
		public bool IsInstalled(int downloadableContentNumber)
		{
			DownloadableContent downloadableContent;
			return this.TryGetValue(downloadableContentNumber, out downloadableContent) && downloadableContent.IsInstalled;
		}

		public bool IsShared(DownloadableContentIdentifier downloadableContentIdentifier)
		{
			return (this.GetAccessibility(downloadableContentIdentifier) & DownloadableContentAccessibility.Shared) != 0;
		}

		public bool IsSubscribed(DownloadableContentIdentifier downloadableContentIdentifier)
		{
			return (this.GetAccessibility(downloadableContentIdentifier) & DownloadableContentAccessibility.Subscribed) != 0;
		}

		/// <summary>
		/// A linear search where the first match wins; it reads the platform first, so the flags it
		/// returns are current.
		/// </summary>
		public bool TryGetValue(DownloadableContentIdentifier downloadableContentIdentifier, out DownloadableContent downloadableContent)
		{
			this.ReadPlatformIfNeeded();
			downloadableContent = this.downloadableContents.Find(content => content.DownloadableContentIdentifier == downloadableContentIdentifier);
			return downloadableContent != null;
		}

		public bool TryGetValue(int downloadableContentNumber, out DownloadableContent downloadableContent)
		{
			this.ReadPlatformIfNeeded();
			downloadableContent = this.downloadableContents.Find(content => content.Number == downloadableContentNumber);
			return downloadableContent != null;
		}

		public IEnumerator<DownloadableContent> GetEnumerator()
		{
			this.ReadPlatformIfNeeded();
			return this.downloadableContents.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		/// <summary>
		/// The order matters: the list must be filled and sorted before the first reading, and read
		/// before other services can find this one.
		/// </summary>
		protected override IEnumerator DoBindServices()
		{
			yield return base.DoBindServices();

			foreach (Type type in typeof(DownloadableContent).Assembly.GetTypes())
			{
				if (!type.IsAbstract && typeof(DownloadableContent).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
				{
					this.downloadableContents.Add((DownloadableContent)Activator.CreateInstance(type));
				}
			}

			// List.Sort is not stable, so contents sharing a Number come out in no fixed order.
			this.downloadableContents.Sort((left, right) => left.Number.CompareTo(right.Number));
			this.ReadPlatformIfNeeded();
			Services.AddService<Cyrotor.Mercury.DigitalDistribution.IDownloadableContentService>(this);
		}

		/// <summary>
		/// Reads what the platform's client says of each content, once, and again if the client's
		/// service is bound after the first reading.
		/// </summary>
		private void ReadPlatformIfNeeded()
		{
			// Fetched on every call so that a client bound later is noticed.
			Cyrotor.Framework.DigitalDistribution.IDownloadableContentService service = Services.GetService<Cyrotor.Framework.DigitalDistribution.IDownloadableContentService>();
			if (this.hasReadPlatform && service == this.platformService)
			{
				return;
			}

			this.hasReadPlatform = true;
			this.platformService = service;
			foreach (DownloadableContent downloadableContent in this.downloadableContents)
			{
				// Keeps every bit outside Available, such as flags added through AddAccessibility,
				// and drops the platform-derived ones to be recomputed.
				DownloadableContentAccessibility accessibility = downloadableContent.Accessibility & ~DownloadableContentAccessibility.Available;
				if (service != null && service.IsInstalled(downloadableContent.Number))
				{
					accessibility |= DownloadableContentAccessibility.Installed;
				}

				if (service != null && service.IsSubscribed(downloadableContent.DownloadableContentIdentifier))
				{
					accessibility |= DownloadableContentAccessibility.Subscribed;
				}

				// Activated needs both bits: Installed alone stays Installed, and with no client
				// neither bit is set, so nothing is activated.
				if ((accessibility & (DownloadableContentAccessibility.Installed | DownloadableContentAccessibility.Subscribed)) == (DownloadableContentAccessibility.Installed | DownloadableContentAccessibility.Subscribed))
				{
					accessibility |= DownloadableContentAccessibility.Activated;
				}

				downloadableContent.Accessibility = accessibility;
			}
		}
	}
}
