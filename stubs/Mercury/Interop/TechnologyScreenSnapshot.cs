// Stand-in for the game's interop type TechnologyScreenSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class TechnologyScreenSnapshot : Snapshot<TechnologyScreenSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public int CurrentTechnologicalEraIndex;

			public int IndexOfTechnologyInfo(Cyrotor.StaticString arg0)
		{
			return Array.FindIndex(this.TechnologyInfo, technology => technology.TechnologyDefinitionName == arg0);
		}

			public Cyrotor.Mercury.Interop.TechnologicalEraInfo[] TechnologicalEraInfo;

			public Cyrotor.Mercury.Interop.TechnologyInfo[] TechnologyInfo;
		}

		public void Start(object arg0)
		{
			this.Start();
		}

		public void Stop(object arg0)
		{
			this.Stop();
		}


		[Flags]
		public enum ActivationFlags
		{
			None = 0,
			Available = 1 << 0,
			Requested = 1 << 1,
		}
	}
}
