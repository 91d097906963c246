// Stand-in for the framework's serialization formats.
namespace Cyrotor.Serialization
{
	public enum SerializationFormat
	{
		Binary,
		Xml,
		Json
	}
}
