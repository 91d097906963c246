// Stand-in for the audio layer's namespaces that the project imports without naming a type from them.
namespace Cyrotor.Audio
{
	internal static class NamespaceMarker
	{
	}
}
