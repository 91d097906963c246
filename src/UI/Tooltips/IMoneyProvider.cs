using Cyrotor;

namespace Cyrotor.Mercury.UI.Tooltips
{
	/// <summary>
	/// Exposes the money stock and net money as read-only fixed-point values.
	/// </summary>
	public interface IMoneyProvider
	{
		FixedPoint MoneyStock { get; }

		FixedPoint MoneyNet { get; }
	}
}
