// Stand-in for the framework's file-backed state share transaction manager: no shared state is set on this platform, so there is nothing to save.
namespace Cyrotor.Framework.StateShare
{
	public class FileStateShareTransactionManager : StateShareTransactionManager
	{
		public void SaveSetBuffer()
		{
		}
	}
}
