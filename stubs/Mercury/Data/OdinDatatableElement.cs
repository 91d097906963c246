// Stand-in for the game's data OdinDatatableElement.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data
{
	public class OdinDatatableElement : DatatableElement
	{
		public virtual void Initialize()
		{
		}
	}
}
