// Stand-in for the framework's localized string parameter.
namespace Cyrotor.Framework.Localization
{
	public struct LocalizedStringParameter
	{
		public string StringValue;

		public float FloatValue;

		public string Prefix;

		public string Suffix;

		public LocalizedStringParameter(string stringValue)
		{
			this.StringValue = stringValue;
			this.FloatValue = 0f;
			this.Prefix = null;
			this.Suffix = null;
		}

		public LocalizedStringParameter(float floatValue)
		{
			this.StringValue = null;
			this.FloatValue = floatValue;
			this.Prefix = null;
			this.Suffix = null;
		}

		public override string ToString()
		{
			return this.Prefix + (this.StringValue ?? this.FloatValue.ToString(System.Globalization.CultureInfo.InvariantCulture)) + this.Suffix;
		}
	}
}
