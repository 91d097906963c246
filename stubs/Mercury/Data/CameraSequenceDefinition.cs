// Stand-in for the game's data CameraSequenceDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceDefinition : DatatableElement
	{
	}
}
