/*
 * Groups an FX renderer with a playing flag; because this is a struct, assigning it copies both
 * fields.
 */
namespace Cyrotor.Mercury.UI.UIFx
{
	public struct UIFxContinuousData
	{
		public UIFxRenderer FxRenderer;

		public bool IsPlayingFx;
	}
}
