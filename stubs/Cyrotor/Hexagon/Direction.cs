// Stand-in for the framework's hexagon directions and corners.
namespace Cyrotor.Hexagon
{
	public enum Direction
	{
		East,
		SouthEast,
		SouthWest,
		West,
		NorthWest,
		NorthEast,
		Count
	}

	public enum Corner
	{
		Northeast,
		East,
		Southeast,
		Southwest,
		West,
		Northwest
	}
}
