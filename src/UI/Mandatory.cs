/*
 * Base for one kind of required player action: on each refresh it decides whether it is active and
 * reports the result through events. A subclass supplies the check in RefreshData, its snapshot
 * registration and Activate. Returning a window from GetIntrusiveWindow makes it extraordinary.
 */
#region Namespaces

#region Mercury

using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;

#endregion

#region Cyrotor

using Cyrotor.UI;
using Cyrotor.UI.Windows;

#endregion

#region System

using System;

#endregion

#region UnityEngine

using UnityEngine;

#endregion

#endregion

namespace Cyrotor.Mercury.UI
{
	public abstract class Mandatory : IComparable<Mandatory>
	{
		#region Events

		public event Action<Mandatory> RefreshPerformed;
		public event Action<Mandatory> IsActiveChanged;

		#endregion Events

		public virtual Framework.Accessibility Accessibility
		{
			get{ return Framework.Accessibility.Release; }
		}

		public abstract void Activate();

		#region Public Methods

		public int Id
		{
			get { return id; }
		}

		public MandatoryUIMapper MandatoryUIMapper
		{
			get { return uiMapper; }
		}

		public virtual int Priority
		{
			get { return MandatoriesController.Priorities.Lowest; }
		}

		public bool IsActive
		{
			get { return isActive; }
		}

		public bool IsHighestPriority { get; internal set; }

		public bool IsExtraordinary
		{
			get{ return GetIntrusiveWindow() != null; }
		}

		public virtual bool AutoDisplayExtraordinary
		{
			get { return true; }
		}

		public virtual UITexture GetPicto()
		{
			return MandatoryUIMapper?.GetImage(DataUtils.ImageSize.Picto)??UITexture.None;
		}

		public virtual string GetDescription()
		{
			return MandatoryUIMapper?.Description ?? Utils.TextUtils.ErrorText($"Missing MandatoryUIMapper '{GetType().Name}'");
		}

		public virtual int GetCount()
		{
			return 0;
		}

		public virtual IIntrusiveWindow GetIntrusiveWindow()
		{
			return null;
		}

		#endregion Public Methods

		#region Internal Methods

		/// <summary>
		/// The UI mapper is looked up by the concrete class name. When it is missing, GetPicto and
		/// GetDescription fall back to UITexture.None and an error text.
		/// </summary>
		internal void Load(int id)
		{
			this.id = id;
			if (NotificationHelper.TryGetMandatoryUIMapper(GetType().Name, out uiMapper) == false)
				Diagnostics.LogWarning($"'{GetType().Name}' NotificationMandatoryUIMapper cannot be found.");
		}

		internal void Unload()
		{
			uiMapper = null;
			id = -1;
		}

		internal virtual void OnPresentationStarted()
		{
			RegisterSnapshot();
			Refresh();
		}

		/// <summary>
		/// Clears isActive directly, so IsActiveChanged is not raised on shutdown.
		/// </summary>
		internal virtual void OnPresentationShuttingDown()
		{
			UnregisterSnapshot();
			isActive = false;
		}

		/// <summary>
		/// Active means the turn can end, the mandatory is allowed (the setting is on or its mapper
		/// marks it unskippable), and RefreshData reports true. RefreshData is skipped when an
		/// earlier term is false. With no mapper, Skippable == false evaluates to false, so the
		/// mandatory only counts while the setting is on. IsActiveChanged fires only on a change;
		/// RefreshPerformed fires every time.
		/// </summary>
		internal void Refresh()
		{
			bool settingService =   SettingUtils.SettingService.ActivateMandatories 
								||	MandatoryUIMapper?.Skippable == false;
			bool lastIsActive = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.CanEndTurn && settingService && RefreshData();
			if (lastIsActive != isActive)
			{
				isActive = lastIsActive;
				IsActiveChanged?.Invoke(this);
			}
			RefreshPerformed?.Invoke(this);
		}

		#endregion Internal Methods

		int IComparable<Mandatory>.CompareTo(Mandatory other)
		{
			return Priority.CompareTo(other.Priority);
		}

		protected abstract void RegisterSnapshot();

		protected abstract void UnregisterSnapshot();

		#region Private & Protected Methods

		protected abstract bool RefreshData();

		/// <summary>
		/// Needs a non-null intrusive window. If the window is already showing this mandatory and
		/// forceShow is false, nothing happens. Otherwise the shown window is asked to close, and
		/// display is requested again from the intrusives controller.
		/// </summary>
		protected void RequestExtraordinaryDisplay(bool forceShow = false)
		{
			IIntrusiveWindow intrusiveWindow = GetIntrusiveWindow();
			if (intrusiveWindow.Window.Shown)
			{
				if (forceShow == false && intrusiveWindow.IsBoundTo(IntrusiveData.Type.Extraordinary, id))
					return;
				intrusiveWindow.RequestClosure();
			}
			WindowsUtils.IntrusivesController.RequestDisplay(IntrusiveData.Type.Extraordinary, id);
		}

		#endregion Private & Protected Methods

		private int id = -1;
		private MandatoryUIMapper uiMapper;
		private bool isActive = false;
	}
}
