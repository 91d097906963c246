/*
 * Parameter kinds with no explicit values, so None is 0 and Trigger is 4.
 */
namespace Cyrotor.Mercury.Animation
{
	public enum AnimatorParameterType
	{
		None,
		Int,
		Float,
		Bool,
		Trigger
	}
}
