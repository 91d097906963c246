using System;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI.Helpers
{
	/// <summary>
	/// The UI layers that the code puts components on, as layer identifiers of the UI hierarchy.
	/// InitializeStatics reads them from the hierarchy's layer names; until then, and after
	/// ReleaseStatics, every layer is <see cref="Inherit"/>.
	/// </summary>
	public static class LayerUtils
	{
		/// <summary>
		/// The layer identifier that makes a component take the layer of its parent.
		/// </summary>
		public const int Inherit = -1;

		private const string InGamePinPopupLayerName = "InGamePinPopup";

		private static int inGamePinPopup = LayerUtils.Inherit;

		/// <summary>
		/// The layer of the popups that open from the in-game pins, above the pins themselves.
		/// </summary>
		public static int InGamePinPopup
		{
			get
			{
				return LayerUtils.inGamePinPopup;
			}
		}

		/// <summary>
		/// Reads the layer identifiers from the UI hierarchy; a layer it lacks stays Inherit.
		/// </summary>
		public static void InitializeStatics()
		{
			LayerUtils.inGamePinPopup = LayerUtils.FindLayer(LayerUtils.InGamePinPopupLayerName);
		}

		/// <summary>
		/// Forgets the layer identifiers.
		/// </summary>
		public static void ReleaseStatics()
		{
			LayerUtils.inGamePinPopup = LayerUtils.Inherit;
		}

		private static int FindLayer(string layerName)
		{
			UIHierarchyManager hierarchyManager = UIHierarchyManager.Instance;
			if (hierarchyManager == null || hierarchyManager.LayerNames == null)
			{
				return LayerUtils.Inherit;
			}
			int index = Array.IndexOf<string>(hierarchyManager.LayerNames, layerName);
			return (index >= 0) ? index : LayerUtils.Inherit;
		}
	}
}
