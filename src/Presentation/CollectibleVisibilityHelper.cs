namespace Cyrotor.Mercury.Presentation
{
	/// <summary>
	/// Tells whether a collectible shows on the map for the local empire, from the presentation's
	/// fog of war.
	/// </summary>
	public static class CollectibleVisibilityHelper
	{
		/// <summary>
		/// A collectible shows on a tile the local empire sees; one the local empire has detected
		/// also shows on a tile within its detection. Before the visibility controller exists only
		/// detected collectibles show.
		/// </summary>
		public static bool IsCollectibleVisibleAt(int tileIndex, bool detected)
		{
			PresentationVisibilityController visibilityController = Presentation.PresentationVisibilityController;
			if (visibilityController == null)
			{
				return detected;
			}

			if (visibilityController.IsTileVisible(tileIndex))
			{
				return true;
			}

			return detected && visibilityController.IsTileDetected(tileIndex);
		}
	}
}
