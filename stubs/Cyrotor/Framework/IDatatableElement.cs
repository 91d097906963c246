// Stand-in for the framework's data table element contract.
namespace Cyrotor.Framework
{
	public interface IDatatableElement
	{
		StaticString Name { get; }
	}
}
