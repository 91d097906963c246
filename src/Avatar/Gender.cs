/*
 * Two values; Male is 0, so it is the default.
 */
namespace Cyrotor.Mercury.Avatar
{
	public enum Gender
	{
		Male,
		Female
	}
}
