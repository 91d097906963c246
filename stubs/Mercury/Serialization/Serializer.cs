// Stand-in for the game's serializer factory: makes the framework's serializer for a format and a stream.
namespace Cyrotor.Mercury.Serialization
{
	public static class Serializer
	{
		public static Cyrotor.Serialization.Serializer Create(Cyrotor.Serialization.SerializationFormat serializationFormat, System.IO.Stream stream, Cyrotor.Serialization.SerializationMode serializationMode)
		{
			return new Cyrotor.Serialization.Serializer(serializationMode);
		}
	}
}
