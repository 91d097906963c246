// Stand-in for the game's data PresentationFormationDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data
{
	public class PresentationFormationDefinition : OdinDatatableElement
	{
		public dynamic Dummies;
		public Cyrotor.Framework.DatatableElementReference LowSpecFormationDefinition;
	}
}
