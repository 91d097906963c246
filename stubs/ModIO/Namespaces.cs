// Stand-in for the mod service SDK's namespaces that the project imports without naming a type from them.
namespace ModIO.UI
{
	internal static class NamespaceMarker
	{
	}
}

namespace modio.UI
{
	internal static class NamespaceMarker
	{
	}
}
