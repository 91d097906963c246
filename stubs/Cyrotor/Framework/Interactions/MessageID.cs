// Stand-in for the framework's interaction message identifiers.
namespace Cyrotor.Framework.Interactions
{
	public enum MessageID : ushort
	{
		None = 0
	}
}
