// Stand-in for the game's data CivicPrerequisite.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public struct CivicPrerequisite
	{
		public Cyrotor.Framework.DatatableElementReference ForbiddenCivicReference;
		public Cyrotor.Framework.DatatableElementReference NecessaryCivicReference;
		public Cyrotor.StaticString[] ValidForbiddenChoiceNames;
		public Cyrotor.StaticString[] ValidNecessaryChoiceNames;

		public void InitializeStaticStrings()
		{
		}

		public void OnNecessaryCivicReferenceChanged()
		{
		}
	}
}
