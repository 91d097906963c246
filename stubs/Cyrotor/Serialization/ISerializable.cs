// Stand-in for the framework's interface of a value that reads and writes itself through a serializer.
namespace Cyrotor.Serialization
{
	public interface ISerializable
	{
		void Serialize(Serializer serializer);
	}
}
