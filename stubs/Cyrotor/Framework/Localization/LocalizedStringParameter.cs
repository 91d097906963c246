// Stand-in for the framework's localized string parameter.
namespace Cyrotor.Framework.Localization
{
	public struct LocalizedStringParameter
	{
		public string StringValue;

		public float FloatValue;

		public LocalizedStringParameter(string stringValue)
		{
			this.StringValue = stringValue;
			this.FloatValue = 0f;
		}

		public LocalizedStringParameter(float floatValue)
		{
			this.StringValue = null;
			this.FloatValue = floatValue;
		}

		public override string ToString()
		{
			return this.StringValue ?? this.FloatValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
