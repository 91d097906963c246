/*
 * Tooltip target that keeps its own copy of an array of simulation event effects and exposes it
 * through ISimulationEventEffectsProvider.
 */
namespace Cyrotor.Mercury.UI.Tooltips
{
	public class SimulationEventEffectsTooltipTarget : Cyrotor.Mercury.UI.Tooltips.TitleAndDescription, Cyrotor.Mercury.UI.Tooltips.ISimulationEventEffectsProvider
	{
		Cyrotor.Mercury.Data.Simulation.SimulationEventEffect[] Cyrotor.Mercury.UI.Tooltips.ISimulationEventEffectsProvider.SimulationEventEffects
		{
			get
			{
				return this.simulationEventEffects;
			}
		}

		/// <summary>
		/// A null argument leaves the held array as it was. Otherwise the array is resized to the
		/// input's length and the input's elements are copied in.
		/// </summary>
		public void CopySimulationEventEffectsFrom(Cyrotor.Mercury.Data.Simulation.SimulationEventEffect[] effects)
		{
			if (effects != null)
			{
				int effectCount = ((effects == null) ? 0 : effects.Length);
				global::System.Array.Resize<Cyrotor.Mercury.Data.Simulation.SimulationEventEffect>(ref this.simulationEventEffects, effectCount);
				global::System.Array.Copy(effects, this.simulationEventEffects, effectCount);
			}
		}

		/// <summary>
		/// Elements are reset to their defaults, but the array keeps its length.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			if (this.simulationEventEffects != null)
			{
				global::System.Array.Clear(this.simulationEventEffects, 0, this.simulationEventEffects.Length);
			}
		}

		private Cyrotor.Mercury.Data.Simulation.SimulationEventEffect[] simulationEventEffects;
	}
}
