using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Finds the UI data of the notifications and of the mandatories.
	/// </summary>
	public static class NotificationHelper
	{
		/// <summary>
		/// The UI mapper of a mandatory, named after the mandatory's class; false when there is none.
		/// </summary>
		public static bool TryGetMandatoryUIMapper(string mandatoryName, out MandatoryUIMapper uiMapper)
		{
			uiMapper = string.IsNullOrEmpty(mandatoryName) ? null : Utils.DataUtils.GetUIMapper<MandatoryUIMapper>(new StaticString(mandatoryName));
			return uiMapper != null;
		}
	}
}
