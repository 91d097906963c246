namespace Cyrotor.Mercury.UI.Helpers
{
	/// <summary>
	/// How a number is rounded when it is formatted for display.
	/// </summary>
	public enum Rounding
	{
		None,
		AboveExclusive,
		DecimalOnly,
		Round,
		NearestInt,
		Zero,
		Nearest,
		Integer,
		NEAREST,
		Standard,
		AlmostOne,
		Ceil,
		ToZero,
		TwoDigits,
		Round0,
		TWO_DECIMALS,
		Floor,
		Thousandth,
		Default,
		Automatic,
		OneFiFth,
		OneFractionDigit
	}
}
