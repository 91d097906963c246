/*
 * Base for the manager's window groups. It adds overridable hooks that WindowsManager calls on
 * presentation start-up and shutdown and on cursor and local-empire changes. It also adds
 * FillSharedData, through which each group writes into the shared snapshot. The presentation,
 * cursor, empire and shared-data hooks default to no-ops.
 */
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Windows;
using Cyrotor.UI.Windows.Animation;

namespace Cyrotor.Mercury.UI.Windows
{
	public abstract class WindowsGroup : UIWindowsGroup, IUIWindowGroupUpdatable<WindowsSharedData>
	{
		#region Public properties
		/// <summary>
        /// Gets a value indicating whether the whole group is ready to display.
        /// </summary>
		public bool IsReady
		{
			get
			{
				return this.LoadingState == LoadingState.Loaded;
			}
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Yields nothing, so the manager's budgeted loop moves past a group that doesn't override
		/// this straight away.
		/// </summary>
		public virtual IEnumerator OnPresentationStarted()
		{
			yield break;
		}

		public virtual void OnPresentationShuttingDown()
		{
		}

		public virtual void SpecificUpdate()
		{
		}

		public virtual void Refresh(WindowsSharedData data)
		{
			// LazyLoad
			UIWindow[] uiWindows = this.windows;
		}

		public virtual void OnCursorChange(Cursor cursor)
		{
		}

		public virtual void OnLocalEmpireChange(int localEmpireIndex)
		{
		}

		#endregion

		#region Internal methods

		internal virtual void FillSharedData(ref WindowsSharedData data)
		{
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Skips null slots and does nothing when the window array is null; instant is passed on to
		/// WindowsUtils.HideWindow.
		/// </summary>
		protected virtual void HideAllWindows(bool instant = false)
		{
			if (this.windows != null)
			{
				int windowsCount = this.windows.Length;
				for (int i = 0; i < windowsCount; ++i)
				{
					if (this.windows[i] != null)
					{
						WindowsUtils.HideWindow(this.windows[i], instant);
					}
				}
			}
		}

		#endregion
	}
}
