// Stand-in for the framework's serialization directions.
namespace Cyrotor.Serialization
{
	public enum SerializationMode
	{
		Read,
		Reading,
		Write,
		Writing
	}
}
