// Stand-in for the framework's game save options.
namespace Cyrotor.Serialization
{
	[System.Flags]
	public enum GameSaveOptions
	{
		None = 0,
		Compress = 1,
		Encrypt = 2,
		Descriptor = 4,
		Thumbnail = 8
	}
}
