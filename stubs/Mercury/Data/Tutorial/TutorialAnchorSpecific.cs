// Stand-in for the game's data TutorialAnchorSpecific.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public enum TutorialAnchorSpecific
	{
		None = 0,
		Center = 1,
		Undefined = 2,
		TextBoxCenterTop = 3,
		TextBoxLeftTop = 4,
		TextBoxRightTop = 5,
		TextBoxCenterBottom = 6,
		TextBoxLeftBottom = 7,
		TextBoxRightBottom = 8,
		TextBoxCenterCenter = 9,
		TextBoxLeftCenter = 10,
		TextBoxRightCenter = 11,
	}
}
