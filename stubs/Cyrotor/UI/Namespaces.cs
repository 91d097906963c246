// Stand-in for the maker's UI namespaces that the project imports without naming a type from them.
namespace Cyrotor.UI.Animators
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Behaviours.Tweeners
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Binders
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Binding
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Bindings
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Boards
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Boards.Filters
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Bridges
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Changesets
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Charts
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Colors
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Common
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Components
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Controllers
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Controls
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Core
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Datastores
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Entities
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Event
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Events
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Extensions
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Flow
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Fluxs
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Helpers
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Impl
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Layout
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Legacy
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Lists
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Localization
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.MVC
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Map
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Mappers
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Mapping
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Maps
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Mask
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Masks
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Mercury
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Mesh
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Missions
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Montage
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Multiplayer
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Mutators
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Navigation
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Options
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Overlays
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Panels
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Presentation
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Runtime
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Scenes
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Settings
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Space
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Styles.Data
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Success
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Tables
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Tempos
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Text.Binders
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Text.Events
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.TextTable
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Texts
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Themes
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Themes.Converters
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Themes.Providers
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Tiles
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Timeline
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Timer
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Timers
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Traits
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Transitions
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Translations
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Tutorial
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Tweens
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.UContext
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.UIEffects
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Views
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Views.Metagame.Lobby
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Views.Metagame.Lobby.MapCustomization
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Views.PropertyViews
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Virtuals
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Widgets
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Windows.Animation
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Windows.Overlays
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Windows.Overlays.FieldBag
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Windows.Utils.ButtonLegend
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Windows.Views
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.UI.Workspace
{
	internal static class NamespaceMarker
	{
	}
}
