/*
 * Exposes only a read-only gameplay orientation, with no header or hint text.
 */
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IGameplayOrientationProvider
	{
		GameplayOrientation GameplayOrientation { get; }
	}
}
