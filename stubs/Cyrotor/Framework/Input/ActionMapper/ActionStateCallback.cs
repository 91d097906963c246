// Stand-in for the framework's input action callback.
namespace Cyrotor.Framework.Input.ActionMapper
{
	public delegate void ActionStateCallback(ActionDefinition actionDefinition, ActionState actionState);
}
