using Cyrotor.Framework;

namespace Cyrotor.Mercury.EffectMapper
{
	/// <summary>
	/// Database entry that names a simulation property (or an event variable) for display: the
	/// entry's name is the property's name and Localization holds the key of its shown text.
	/// </summary>
	public class PropertyMapper : DatatableElement
	{
		/// <summary>
		/// Localization key of the property's display text.
		/// </summary>
		public string Localization;
	}
}
