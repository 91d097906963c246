// Stand-in for the framework's service marker interface.
namespace Cyrotor.Framework
{
	public interface IService
	{
	}
}
