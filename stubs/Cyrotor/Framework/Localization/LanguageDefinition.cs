// Stand-in for the framework's language data table element.
using System;

namespace Cyrotor.Framework.Localization
{
	[Serializable]
	public class LanguageDefinition : DatatableElement
	{
		public string LanguageCode;
	}
}
