using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The UI mapper of an era: its full name and the movie played when an empire enters it.
	/// </summary>
	public class EraUIMapper : UIMapper
	{
		/// <summary>
		/// Localization key of the full name of the era.
		/// </summary>
		public string EraFullName { get; set; } = string.Empty;

		/// <summary>
		/// Path of the movie played on the transition into the era.
		/// </summary>
		public string EraTransitionMovie { get; set; } = string.Empty;
	}
}
