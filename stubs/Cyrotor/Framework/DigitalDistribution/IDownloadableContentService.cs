// Stand-in for the framework's downloadable content service.
using System;

namespace Cyrotor.Framework.DigitalDistribution
{
	[Flags]
	public enum DownloadableContentAccessibility
	{
		None = 0,
		Available = 1,
		Installed = 2,
		Subscribed = 4,
		Activated = 8,
		Shared = 16
	}

	public interface IDownloadableContentService : IService
	{
		bool IsInstalled(int number);

		bool IsSubscribed(DownloadableContentIdentifier identifier);

		void AddAccessibility(DownloadableContentIdentifier identifier, DownloadableContentAccessibility accessibility);

		void RemoveAccessibility(DownloadableContentIdentifier identifier, DownloadableContentAccessibility accessibility);

		void OpenPurchaseOverlay(DownloadableContentIdentifier identifier);
	}
}
