// Stand-in for the mod service SDK's terms of use.
using System.Collections.Generic;

namespace ModIO
{
	public class TermsOfUseInfo
	{
		public class LinkData
		{
			public string buttonText;

			public string URL;

			public bool required;
		}

		public string terms;

		public string buttonText_agree;

		public string buttonText_disagree;

		public Dictionary<string, LinkData> links = new Dictionary<string, LinkData>();
	}
}
