// Stand-in for the game's interop type Agreements.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct Agreements
	{
		public int CulturalAgreementLevel;

		public int EconomicalAgreementLevel;

		public int InformationAgreementLevel;

		public int MilitaryAgreementLevel;
	}
}
