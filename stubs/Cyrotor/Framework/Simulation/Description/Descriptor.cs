// Stand-in for the framework's simulation descriptor: a data table element holding effects.
namespace Cyrotor.Framework.Simulation.Description
{
	public class Descriptor : DatatableElement
	{
		public Effect[] Effects = new Effect[0];
	}
}
