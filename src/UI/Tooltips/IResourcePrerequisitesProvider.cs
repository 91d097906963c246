/*
 * Exposes an array of resource access infos, together with its own count property.
 */
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IResourcePrerequisitesProvider
	{
		ResourceAccessInfo[] ResourceAccessInfos { get; }

		int ResourceAccessInfosCount { get; }
	}
}
