// Stand-in for the game's data TechnologyUIMapper.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Tutorial
{
	public class TechnologyUIMapper : DatatableElement
	{
	}
}
