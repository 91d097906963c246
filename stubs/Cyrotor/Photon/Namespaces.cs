// Stand-in for the network SDK wrapper's namespaces that the project imports without naming a type from them.
namespace Cyrotor.Photon
{
	internal static class NamespaceMarker
	{
	}
}
