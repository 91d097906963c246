// Stand-in for the game's terrain renderer MapValidationReport.
namespace Cyrotor.Mercury.Terrain
{
	public class MapValidationReport
	{
		public enum ReportLevel
		{
			None = 0,
			Warning = 1,
			Error = 2,
		}

		public virtual bool CanFix => default;
		public virtual void OnGUI(ref MapValidationContext context)
		{
		}

		public virtual void Fix(ref MapValidationContext context)
		{
		}

		public virtual void Focus(ref MapValidationContext context)
		{
		}

		public virtual void ShowMapFeedback(ref MapValidationContext context)
		{
		}
	}
}
