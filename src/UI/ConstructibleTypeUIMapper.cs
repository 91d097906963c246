using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The UI mapper of a type of constructible: the section of the constructions panel where
	/// constructibles of that type are listed.
	/// </summary>
	public class ConstructibleTypeUIMapper : UIMapper
	{
		/// <summary>
		/// The section of the constructions panel that lists the constructibles of this type.
		/// </summary>
		public ConstructibleSection ConstructibleSection { get; set; }
	}
}
