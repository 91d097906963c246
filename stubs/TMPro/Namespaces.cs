// Stand-in for the text mesh plug-in's namespaces that the project imports without naming a type from them.
namespace TMPro
{
	internal static class NamespaceMarker
	{
	}
}
