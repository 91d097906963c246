// Stand-in for the framework's clipboard service.
namespace Cyrotor.Framework.Game
{
	public interface IClipboardService : IService
	{
		void CopyToClipboard(string text);
	}
}
