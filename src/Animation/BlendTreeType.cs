/*
 * Blend tree kinds; Simple1D is 0, so it is the default.
 */
namespace Cyrotor.Mercury.Animation
{
	public enum BlendTreeType
	{
		Simple1D,
		SimpleDirectional2D,
		FreeformDirectional2D,
		FreeformCartesian2D,
		Direct
	}
}
