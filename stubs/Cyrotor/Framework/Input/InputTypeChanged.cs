// Stand-in for the framework's input type change callback.
namespace Cyrotor.Framework.Input
{
	public delegate void InputTypeChanged(InputType inputType);
}
