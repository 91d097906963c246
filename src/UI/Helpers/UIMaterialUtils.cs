/*
 * Shared UI material identifiers and shader property names. Default is the default UIMaterialId
 * value, and the other identifiers are built from fixed material names.
 */
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI.Helpers
{
	public static class UIMaterialUtils
	{
		public static readonly UIMaterialId Default = default(UIMaterialId);
		public static readonly UIMaterialId DistanceField = new UIMaterialId("DistanceField");
		public static readonly UIMaterialId DistanceFieldStroke = new UIMaterialId("DistanceField Stroke");

		// Properties
		public static readonly string StrokeOffset = "_StrokeOffset";
		public static readonly string StrokeThickness = "_StrokeThickness";
		public static readonly string NoiseAmount = "_NoiseAmount";
	}
}
