namespace Cyrotor.Mercury.UI.Tooltips
{
	/// <summary>
	/// A tooltip target that shows costs. It carries no member of its own: the costs themselves
	/// come from the cost provider interfaces the target also implements (money, production,
	/// population, culture, units, siege work points).
	/// </summary>
	public interface ICostProvider
	{
	}
}
