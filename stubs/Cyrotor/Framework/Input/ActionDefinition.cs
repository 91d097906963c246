// Stand-in for the framework's input action definition.
namespace Cyrotor.Framework.Input
{
	public class ActionDefinition : DatatableElement
	{
		public ActionDefinition()
		{
		}

		public ActionDefinition(StaticString name) : base(name)
		{
		}
	}
}
