namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The resources whose amounts and costs the UI writes with their symbol.
	/// </summary>
	public enum UIResourceType
	{
		None,
		CoreCulture,
		Units,
		Money,
		Influence,
		Population,
		Gold,
		Science,
		CulturalInfluence,
		Food,
		Industry,
		PublicOrder,
		Faith,
		Culture,
		UnitCap,
		CultureUpkeepReduction,
		MoneyUpkeepReduction,
		Fame,
		Power,
		CampMoneyCost,
		CampInfluenceCost,
		CampUnitCost,
		DiplomaticCurrency,
		AffinityScience,
		AffinityIndustry
	}
}
