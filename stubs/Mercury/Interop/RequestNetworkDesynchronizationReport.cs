// Stand-in for the game's interop type RequestNetworkDesynchronizationReport.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestNetworkDesynchronizationReport : Request
	{
		public string ReportOutputDirectory;
	}
}
