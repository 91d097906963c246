/*
 * Pairs an empire index with a forwarded-resources mode, both read-only.
 */
namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IForwardedResourcesProvider
	{
		int EmpireIndex { get; }

		ForwardedResourcesMode ForwardedResourcesMode { get; }
	}
}
