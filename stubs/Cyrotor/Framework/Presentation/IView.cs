// Stand-in for the framework's presentation view contract.
namespace Cyrotor.Framework.Presentation
{
	public interface IView
	{
	}
}
