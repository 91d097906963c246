/*
 * Tooltip target carrying an empire GUID, culture stock and net, and a culture index, with each
 * public field exposed read-only through an explicit interface property.
 */
namespace Cyrotor.Mercury.UI.Tooltips
{
	public class CultureTooltipTarget : Cyrotor.Mercury.UI.Tooltips.TitleAndDescription, Cyrotor.Mercury.UI.Tooltips.IEmpireGUIDProvider, Cyrotor.Mercury.UI.Tooltips.ICultureProvider, Cyrotor.Mercury.UI.Tooltips.ICultureIndexProvider
	{
		Cyrotor.Mercury.Simulation.SimulationEntityGUID Cyrotor.Mercury.UI.Tooltips.IEmpireGUIDProvider.EmpireGUID
		{
			get
			{
				return this.EmpireGUID;
			}
		}

		Cyrotor.FixedPoint Cyrotor.Mercury.UI.Tooltips.ICultureProvider.CultureStock
		{
			get
			{
				return this.CultureStock;
			}
		}

		Cyrotor.FixedPoint Cyrotor.Mercury.UI.Tooltips.ICultureProvider.CultureNet
		{
			get
			{
				return this.CultureNet;
			}
		}

		int Cyrotor.Mercury.UI.Tooltips.ICultureIndexProvider.CultureIndex
		{
			get
			{
				return this.CultureIndex;
			}
		}

		/// <summary>
		/// Resets the culture fields before the base fields. CultureIndex becomes -1, while a new
		/// instance holds 0 until Clear runs.
		/// </summary>
		public override void Clear()
		{
			this.CultureStock = Cyrotor.FixedPoint.Zero;
			this.CultureNet = Cyrotor.FixedPoint.Zero;
			this.EmpireGUID = Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero;
			this.CultureIndex = -1;
			base.Clear();
		}

		public Cyrotor.FixedPoint CultureStock;

		public Cyrotor.FixedPoint CultureNet;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID EmpireGUID;

		public int CultureIndex;
	}
}
