// Stand-in for the game's interop type CivicsScreenSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class CivicsScreenSnapshot : Snapshot<CivicsScreenSnapshot.Data>
	{
		public partial class Data
		{
			public Cyrotor.Mercury.Interop.CivicInfo[] CivicInfo;

			public int IndexOfCivicInfo(Cyrotor.StaticString arg0)
		{
			return default(int);
		}

		}

		public static object ActivationFlags;

		public static bool HasBeenRefreshedSinceStarted;

		public static object PresentationData;

		public static void Start(object arg0)
		{
		}

		public static void Stop(object arg0)
		{
		}

	}
}
