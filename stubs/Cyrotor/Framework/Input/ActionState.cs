// Stand-in for the framework's input action states.
namespace Cyrotor.Framework.Input
{
	public enum ActionState
	{
		None,
		Pressed,
		Released,
		Down,
		Up,
		Started,
		Press,
		Begin,
		Release,
		Press_Locked,
		Performed,
		Ended,
		End,
		All
	}
}
