// Stand-in for the game's data DiplomaticStateTypeUIMapper.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class DiplomaticStateTypeUIMapper : Cyrotor.UI.UIMapper
	{
		public string AgreementHeader;
		public string Instruction;
		public string InstructionAlt;
		public string TitleAlt;
	}
}
