// Stand-in for the framework's contract of a data element named by a key.
namespace Cyrotor
{
	public interface IDataElement<TKey>
	{
		TKey Name { get; }
	}
}
