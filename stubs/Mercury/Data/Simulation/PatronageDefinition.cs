// Stand-in for the game's data PatronageDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class PatronageDefinition : DatatableElement
	{
	}
}
