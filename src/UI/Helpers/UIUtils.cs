using Cyrotor.UI;

namespace Cyrotor.Mercury.UI.Helpers
{
	/// <summary>
	/// Small helpers on the UI components.
	/// </summary>
	public static class UIUtils
	{
		/// <summary>
		/// Loads the component if it is not loaded yet; a missing component (an optional reference
		/// left empty) is skipped.
		/// </summary>
		public static void LoadIfNecessary(UIBehaviour component)
		{
			if (component != null)
			{
				component.LoadIfNecessary();
			}
		}
	}
}
