// Stand-in for the game's interop type ResourceDepositInvestmentOutcomeType.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum ResourceDepositInvestmentOutcomeType
	{
		None = 0,
		AffinityConstruction = 1,
		AnnexedTileExtractorNeedRecord = 2,
		Construction = 3,
		Corporation = 4,
		ExtractExploitedTile = 5,
		ExtractNewTile = 6,
		ExtractTileAnnexedThisTurn = 7,
		Free = 8,
		Invest = 9,
		InvestInExtractor = 10,
		InvestMinorEmpire = 11,
		MinorConstruction = 12,
		MinorCorporation = 13,
		NoGain = 14,
		NotAvailableYet = 15,
		RefreshExtractor = 16,
		State = 17,
		StealMinorEmpire = 18,
	}
}
