// Stand-in for the game's serializer factory: makes a framework serializer for a format and a stream.
using System.IO;
using Cyrotor.Serialization;

namespace Cyrotor.Mercury.Serialization
{
	public static class Serializer
	{
		public static Cyrotor.Serialization.Serializer Create(SerializationFormat serializationFormat, Stream stream, SerializationMode serializationMode)
		{
			return new Cyrotor.Serialization.Serializer(serializationMode);
		}
	}
}
