using Cyrotor.Framework;

namespace Cyrotor.Mercury.EffectMapper
{
	/// <summary>
	/// Database entry holding the settings that the effect, cost-modifier and district translators
	/// read; EffectMapperManager loads the one named "EffectMapperConfiguration_Default" once the
	/// databases are loaded.
	/// </summary>
	public class EffectMapperConfiguration : DatatableElement
	{
	}
}
