// Stand-in for the game's data DatatableElementWithShortKey.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data
{
	public class DatatableElementWithShortKey : OdinDatatableElement
	{
		public short Key;

		public virtual void Initialize()
		{
		}
	}
}
