/*
 * Identifies a selected resource extractor by GUID, tile and deposit index; None uses a Zero GUID,
 * -1 indexes and leaves IsForward false.
 */
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.Presentation
{
	public struct ResourceExtractorSelection
	{
		public SimulationEntityGUID ExtractorGuid;
		public int TileIndex;
		public int ResourceDepositIndex;
		public bool IsForward;
        public static ResourceExtractorSelection None = new ResourceExtractorSelection() { ExtractorGuid = SimulationEntityGUID.Zero, TileIndex = -1, ResourceDepositIndex = -1 };
    }
}
