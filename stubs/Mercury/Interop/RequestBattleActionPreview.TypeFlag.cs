// Stand-in for the game's interop flags RequestBattleActionPreview.TypeFlag.
namespace Cyrotor.Mercury.Interop
{
	public partial class RequestBattleActionPreview
	{
		[System.Flags]
		public enum TypeFlag
		{
			None = 0,
			Movement = 1,
			Attack = 2
		}
	}
}
