// Stand-in for the game's data SocietyPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct SocietyPrerequisite
	{
		public bool AtLeastOneCivicsVotable;
		public bool CivicPointGaugeVisible;
		public bool CivicShakedownVisible;
		public bool CivicsNarrativeEventDisplayed;
		public bool CultureGaugesAvailable;
		public bool TechnologieForSaleVisible;
	}
}
