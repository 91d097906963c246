/*
 * Modding menu tab that uses Tabs.Count as its invalid value.
 */
namespace Cyrotor.Mercury.UI {
	public class ModdingMenu_Tab : OutgameMenusTab<ModdingMenu.Tabs> {
		protected override ModdingMenu.Tabs InvalidData {
			get { return ModdingMenu.Tabs.Count; }
		}
	}
}
