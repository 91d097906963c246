// Stand-in for the store SDK wrapper's namespaces that the project imports without naming a type from them.
namespace Cyrotor.Steamworks
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Steamworks.Infrastructure
{
	internal static class NamespaceMarker
	{
	}
}
