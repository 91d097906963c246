// Stand-in for the game's data PresentationPawnDescription.
namespace Cyrotor.Mercury.Data.UI
{
	public struct PresentationPawnDescription
	{
		public struct WheelInfo
		{
		}
	}
}
