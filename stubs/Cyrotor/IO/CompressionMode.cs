// Stand-in for the framework's stream compression modes.
namespace Cyrotor.IO
{
	public enum CompressionMode
	{
		None,
		Lz4
	}
}
