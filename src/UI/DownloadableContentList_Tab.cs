using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// A tab to filter the list of DLC.
	/// </summary>
	public class DownloadableContentList_Tab : OutgameMenusTab<DownloadableContentList.Tabs>
	{
		/// <summary>
		/// Count is used as the tab's "no data" value, the same way the list uses it.
		/// </summary>
		protected override DownloadableContentList.Tabs InvalidData { get => DownloadableContentList.Tabs.Count; }
	}
}
