// Stand-in for the framework's input type detection service.
namespace Cyrotor.Framework.Input
{
	public interface IDetectInputTypeService : IService
	{
	}
}
