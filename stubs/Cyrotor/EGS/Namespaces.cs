// Stand-in for the second store SDK wrapper's namespaces that the project imports without naming a type from them.
namespace Cyrotor.EGS
{
	internal static class NamespaceMarker
	{
	}
}
