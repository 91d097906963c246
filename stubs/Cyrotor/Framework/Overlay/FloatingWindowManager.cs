// Stand-in for the framework's overlay window styles.
using UnityEngine;

namespace Cyrotor.Framework.Overlay
{
	public static class FloatingWindowManager
	{
		public static class Styles
		{
			public static readonly GUIStyle FloatingWindowClientArea = new GUIStyle { name = "Widget.ClientArea" };

			public static readonly GUIStyle FloatingWindowMonospacedLabelStyle = new GUIStyle { name = "PopupWindow.MonospacedLabel" };

			public static readonly GUIStyle FloatingWindowToolbar = new GUIStyle { name = "PopupWindow.Toolbar" };

			public static readonly GUIStyle FloatingWindowToolbarButton = new GUIStyle { name = "PopupWindow.ToolbarButton" };
		}
	}
}
