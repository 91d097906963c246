// Stand-in for the game's data CameraSequencePanType.
namespace Cyrotor.Mercury.Data
{
	public enum CameraSequencePanType
	{
		None = 0,
		DownUp = 1,
		LeftToRight = 2,
		OnSettlement = 3,
		RightToLeft = 4,
		TopDown = 5,
	}
}
