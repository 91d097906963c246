// Stand-in for the game's interop type DiplomaticCursorSnapshot: its presentation data is a field (the UI takes it by reference), set with the snapshot's.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class DiplomaticCursorSnapshot : Snapshot<DiplomaticCursorSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.CulturalProximityInfo CulturalProximityInfo;

			public int DemandEmpireIndex;

			public int DemandIndex;

			public Cyrotor.Mercury.Simulation.SimulationEntityGUID ExtractorGuid;

			public bool ExtractorIsForwarded;

			public int GrievanceEmpireIndex;

			public int GrievanceIndex;

			public int MyEmpireIndex;

			public Cyrotor.Mercury.Interop.DiplomaticEmpireSummary OtherEmpireDiplomaticSummary;

			public int OtherEmpireIndex;

			public Cyrotor.Mercury.Interop.DiplomaticRelationDetailInfo RelationDetails;
		}

		public new Cyrotor.Mercury.Interop.DiplomaticCursorSnapshot.Data PresentationData = new Cyrotor.Mercury.Interop.DiplomaticCursorSnapshot.Data();

		public new void SetPresentationData(Cyrotor.Mercury.Interop.DiplomaticCursorSnapshot.Data data)
		{
			this.PresentationData = data;
			base.SetPresentationData(data);
		}

		public void SelectDemand(int arg0, int arg1)
		{
		}

		public void SelectEmpire(int arg0)
		{
		}

		public void SelectExtractor(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0)
		{
		}

		public void SelectExtractor(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0, bool arg1)
		{
		}

		public void SelectGrievance(int arg0, int arg1)
		{
		}
	}
}
