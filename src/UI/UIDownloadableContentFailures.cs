using System;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Reasons why a downloadable content cannot be used, one bit each.
	/// </summary>
	[Flags]
	public enum UIDownloadableContentFailures
	{
		None = 0,
		MissingDynamicActivationSupport = 1 << 0,
		IsDlcCreator = 1 << 1,
		NotInstalled = 1 << 2,
		NotSubscribed = 1 << 3,
		NotOwnedAndPurchaseAvailable = 1 << 4,
		NotOwnedNoPurchaseAvailable = 1 << 5
	}
}
