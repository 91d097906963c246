// Stand-in for the maker's UI settings: values the UI manager sets, read by nothing here.
namespace Cyrotor.UI
{
	public static class UISettings
	{
		public static readonly Setting<float> BudgetPerFrameWarning = new Setting<float>();

		public static readonly Setting<float> BudgetPerFrameCritical = new Setting<float>();

		public class Setting<T>
		{
			public T Value { get; set; }
		}
	}
}
