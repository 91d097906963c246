// Stand-in for the platform layer's namespaces that the project imports without naming a type from them.
namespace Cyrotor.Platform
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Platforms.PC
{
	internal static class NamespaceMarker
	{
	}
}
