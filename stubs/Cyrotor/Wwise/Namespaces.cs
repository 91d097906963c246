// Stand-in for the audio layer's namespaces that the project imports without naming a type from them.
namespace Cyrotor.Wwise
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Wwise.Event
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Wwise.MercuryEvent
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Wwise.Sound
{
	internal static class NamespaceMarker
	{
	}
}
