/*
 * Settlement detail kinds used for generated UI mappers; None is excluded from generation.
 */
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	[CanGenerateUIMapper]
	public enum SettlementDetailItemType
	{
		[ExcludeFromUIMapperGeneration]
		None,
		Population,
		Fortification,
		Extension,
		Lifetime,
		Territories
	}
}
