// Stand-in for the game's data DatatableElementWithByteKey.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data
{
	public class DatatableElementWithByteKey : OdinDatatableElement
	{
		public bool Hidden;
		public byte Key;

		public virtual void Initialize()
		{
		}
	}
}
