// Stand-in for the terrain editor's report of a map validation issue.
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

		public MapValidationReport(ReportLevel level)
		{
			this.Level = level;
		}

		public ReportLevel Level { get; private set; }

		public string Message { get; set; }

		public bool Fixed { get; set; }

		public bool Focused { get; set; }

		public virtual bool CanFix => false;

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
