// Stand-in for the graphics layer's namespaces that the project imports without naming a type from them.
namespace Cyrotor.Graphics.AssetManagement
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Audio
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Binarization
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Camera
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Cameras
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Colors
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Compositing
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Context
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Context.Thread.Main
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Data
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Downloading
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Events
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Font
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Icons
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Intui.Core
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Journal
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Levels
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Localization
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Map
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Maps
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Mathematics
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Mesh
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Meshes
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Modding
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Modifiers
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Mouse
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.NativeWrapper
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Options
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Physics
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Presentation
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Presentation.CameraSequence
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Presentation.Commands
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Profile
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Profiler
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Profiles
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Raycaster
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.RenderPasses.Implementations.Default
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Rendering.PostProcess
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Rendering.Providers
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Scene
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Scene2D
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Scenes
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Scheduling
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Screen
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Services
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Settings
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Settings.AntiAliasing
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Settings.Rendering.Resolution
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Simulation
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Stamps
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.StyleSheets
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Styles
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Styling
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Text.Extensions
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Text.Tags
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Texts
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Texture
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Themed
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Themes
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Themes.Templating
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Tiles
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Tiles.Task
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Tools.Curves
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Tooltip
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Tooltips
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Trackers
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.UI
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.UI.Mesh
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Utilities
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Views
{
	internal static class NamespaceMarker
	{
	}
}

namespace Cyrotor.Graphics.Windows
{
	internal static class NamespaceMarker
	{
	}
}
