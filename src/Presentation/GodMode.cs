/*
 * Holds a global god-mode flag. Setting it to a new value adds or removes the GodMode mouse cursor
 * key, if a cursor service is registered. It then raises Toggled with the new value. Setting the
 * same value does nothing.
 */
using Cyrotor.Framework.Presentation;

namespace Cyrotor.Mercury.Presentation
{
    public static class GodMode
	{
		private static bool enabled;

		public static event System.Action<bool> Toggled;

		public static bool Enabled
		{
			get { return GodMode.enabled; }
			internal set
			{
				if (GodMode.enabled != value)
				{
					GodMode.enabled = value;

					IMouseCursorService mouseCursorService = Cyrotor.Framework.Services.GetService<IMouseCursorService>();
					if (mouseCursorService != null)
					{
						if (GodMode.enabled)
						{
							mouseCursorService.AddKey(MouseCursor.Keys.GodMode);
						}
						else
						{
							mouseCursorService.RemoveKey(MouseCursor.Keys.GodMode);
						}
					}

					if (GodMode.Toggled != null)
						GodMode.Toggled(value);
				}
			}
		}
	}
}
