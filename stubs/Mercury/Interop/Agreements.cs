// Stand-in for the game's interop type Agreements.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct Agreements
	{
		public Cyrotor.Mercury.Interop.ECulturalAgreementLevel CulturalAgreementLevel;

		public Cyrotor.Mercury.Interop.EEconomicalAgreementLevel EconomicalAgreementLevel;

		public Cyrotor.Mercury.Interop.EInformationAgreementLevel InformationAgreementLevel;

		public Cyrotor.Mercury.Interop.EMilitaryAgreementLevel MilitaryAgreementLevel;
	}
}
