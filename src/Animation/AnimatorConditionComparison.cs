/*
 * Comparison kinds for a condition; None is 0, so it is the default value.
 */
namespace Cyrotor.Mercury.Animation
{
	public enum AnimatorConditionComparison
	{
		None,
		If,
		IfNot,
		Greater,
		Less,
		Equals,
		NotEqual
	}
}
