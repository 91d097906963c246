/*
 * Service contract over downloadable content that is also enumerable, so foreach yields each
 * DownloadableContent. Content is looked up either by a DownloadableContentIdentifier or by an int
 * number. Its accessibility flags can be read, added to or removed from.
 */
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.DigitalDistribution;

namespace Cyrotor.Mercury.DigitalDistribution
{
	public interface IDownloadableContentService : IService, IEnumerable<DownloadableContent>, IEnumerable
	{
		/// <summary>
		/// Takes and returns DownloadableContentAccessibility flags, so several bits can be passed
		/// in one call, e.g. Installed | Activated.
		/// </summary>
		DownloadableContentAccessibility AddAccessibility(DownloadableContentIdentifier downloadableContentIdentifier, DownloadableContentAccessibility accessibility);
		
		DownloadableContentAccessibility GetAccessibility(DownloadableContentIdentifier downloadableContentIdentifier);
		
		bool IsInstalled(DownloadableContentIdentifier downloadableContentIdentifier);
		
		bool IsInstalled(int downloadableContentNumber);
		
		bool IsShared(DownloadableContentIdentifier downloadableContentIdentifier);
		
		bool IsSubscribed(DownloadableContentIdentifier downloadableContentIdentifier);
		
		DownloadableContentAccessibility RemoveAccessibility(DownloadableContentIdentifier downloadableContentIdentifier, DownloadableContentAccessibility accessibility);
		
		/// <summary>
		/// The Try variants return a bool and hand their result back through out instead of
		/// returning it.
		/// </summary>
		bool TryGetAccessibility(DownloadableContentIdentifier downloadableContentIdentifier, out DownloadableContentAccessibility accessibility);
		
		bool TryGetValue(DownloadableContentIdentifier downloadableContentIdentifier, out DownloadableContent downloadableContent);
		
		bool TryGetValue(int downloadableContentNumber, out DownloadableContent downloadableContent);
	}
}
