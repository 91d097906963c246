// Stand-in for the framework's math constants of the root namespace.
namespace Cyrotor
{
	public static class MathUtils
	{
		public const float HalfPI = (float)(System.Math.PI / 2.0);
	}
}
