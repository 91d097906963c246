/*
 * Generic stats panel with load and unload hooks, refreshed from an info passed by ref that
 * carries a simulation entity GUID.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public interface IUnitStatsPanel<TInfo> where TInfo : IInfoWithSimulationEntityGUID
	{
		UITransform UITransform { get; }

		void PostLoad();

		void PreUnload();

		void RefreshStats(ref TInfo info);
	}
}
