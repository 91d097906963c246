// Stand-in for the maker's UI windows manager: holds its groups, which enter the stack as they load, and finds a window by type.
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using UnityEngine;

namespace Cyrotor.UI.Windows
{
	public abstract class UIWindowsManager<TWindowsGroup, TSharedData> : MonoBehaviour, IUIWindowsService where TWindowsGroup : UIWindowsGroup, IUIWindowGroupUpdatable<TSharedData>
	{
		[SerializeField]
		protected UITransform windowsRoot;

		protected List<TWindowsGroup> groupsStack = new List<TWindowsGroup>();

		private readonly List<TWindowsGroup> instantiatedGroups = new List<TWindowsGroup>();

		private bool dirty;

		private bool loadingPaused;

		private IRuntimeService runtimeService;

		private Framework.Runtime.Runtime observedRuntime;

		private FiniteState beganRuntimeState;

		public UITransform WindowsRoot
		{
			get
			{
				if (this.windowsRoot == null)
				{
					this.windowsRoot = this.GetComponent<UITransform>();
				}

				return this.windowsRoot;
			}
		}

		protected IRuntimeService RuntimeService
		{
			get
			{
				if (this.runtimeService == null)
				{
					Services.TryGetService<IRuntimeService>(out this.runtimeService);
				}

				return this.runtimeService;
			}
		}

		public IReadOnlyList<TWindowsGroup> Groups
		{
			get
			{
				return this.groupsStack;
			}
		}

		public virtual bool CatchInputEvent(ref InputEvent inputEvent)
		{
			for (int index = this.groupsStack.Count - 1; index >= 0; index--)
			{
				if (this.groupsStack[index].Visible && this.groupsStack[index].CatchInputEvent(ref inputEvent))
				{
					inputEvent.Catched = true;
					return true;
				}
			}

			return false;
		}

		public void Dirtyfy()
		{
			this.dirty = true;
		}

		public TWindow GetWindow<TWindow>() where TWindow : UIWindow
		{
			for (int index = 0; index < this.instantiatedGroups.Count; index++)
			{
				TWindow window = this.instantiatedGroups[index].GetWindow<TWindow>();
				if (window != null)
				{
					return window;
				}
			}

			return null;
		}

		public void ShowWindow(UIWindow window, bool instant)
		{
			bool wasShown = window != null && window.Shown;
			TWindowsGroup group = this.FindGroupOf(window);
			if (group != null)
			{
				group.ShowWindow(window, instant);
			}
			else if (window != null)
			{
				window.ShowWindow(instant);
			}

			if (window != null && window.Shown != wasShown)
			{
				this.Dirtyfy();
			}
		}

		public void HideWindow(UIWindow window, bool instant)
		{
			bool wasShown = window != null && window.Shown;
			TWindowsGroup group = this.FindGroupOf(window);
			if (group != null)
			{
				group.HideWindow(window, instant);
			}
			else if (window != null)
			{
				window.HideWindow(instant);
			}

			if (window != null && window.Shown != wasShown)
			{
				this.Dirtyfy();
			}
		}

		public void UpdateWindowVisibility(UIWindow window, bool visible, bool instant)
		{
			if (window == null || visible == (window.Shown || window.IsShowPending))
			{
				return;
			}

			if (visible)
			{
				this.ShowWindow(window, instant);
			}
			else
			{
				this.HideWindow(window, instant);
			}
		}

		public void UpdateWindowsGroupVisibility(string windowsGroupName, bool visible, bool instant)
		{
			for (int index = 0; index < this.groupsStack.Count; index++)
			{
				if (this.groupsStack[index].name == windowsGroupName || this.groupsStack[index].GetType().Name == windowsGroupName)
				{
					this.groupsStack[index].UpdateVisibility(visible, instant);
				}
			}
		}

		public virtual void SpecificUpdate()
		{
			if (Framework.Application.IsQuitting)
			{
				return;
			}

			this.ObserveRuntime();

			if (this.beganRuntimeState != null)
			{
				FiniteState state = this.beganRuntimeState;
				this.beganRuntimeState = null;
				this.OnRuntimeStateChanged(state);
			}

			if (this.dirty)
			{
				this.dirty = false;
				this.RefreshWindowsGroups();
			}

			for (int index = 0; index < this.groupsStack.Count; index++)
			{
				this.groupsStack[index].SpecificUpdate();
				this.groupsStack[index].UpdateWindows();
			}
		}

		public void InstantiateAllGroups()
		{
			this.groupsStack.Clear();
			this.instantiatedGroups.Clear();
			this.instantiatedGroups.AddRange(this.GetComponentsInChildren<TWindowsGroup>(true));
		}

		public IEnumerator DoLoadGroupsAndWindows(int criticity, string criticityName, Action<float> progressChanged)
		{
			if (this.instantiatedGroups.Count == 0)
			{
				this.InstantiateAllGroups();
			}

			int count = this.instantiatedGroups.Count;
			for (int index = 0; index < count; index++)
			{
				while (this.loadingPaused)
				{
					yield return null;
				}

				TWindowsGroup group = this.instantiatedGroups[index];
				if (this.groupsStack.Contains(group))
				{
					continue;
				}

				for (int windowIndex = 0; windowIndex < group.Length; windowIndex++)
				{
					UIWindow window = group.GetWindow(windowIndex);
					if (window != null)
					{
						yield return window.DoPostLoad();
					}
				}

				group.PostLoad();
				this.groupsStack.Add(group);
				progressChanged?.Invoke((float)(index + 1) / count);
			}

			this.PostLoad(criticity);
		}

		public void UnloadGroupsAndWindows()
		{
			this.PreUnload();
			for (int index = this.groupsStack.Count - 1; index >= 0; index--)
			{
				TWindowsGroup group = this.groupsStack[index];
				group.PreUnload();
				for (int windowIndex = 0; windowIndex < group.Length; windowIndex++)
				{
					UIWindow window = group.GetWindow(windowIndex);
					if (window != null)
					{
						window.DoPreUnload();
					}
				}
			}

			this.groupsStack.Clear();
		}

		public void PauseGroupsAndWindowLoading(bool pause)
		{
			this.loadingPaused = pause;
		}

		public IEnumerator DoReloadGroupsAndWindows(int criticity, string criticityName, Action<float> progressChanged)
		{
			this.UnloadGroupsAndWindows();
			yield return this.DoLoadGroupsAndWindows(criticity, criticityName, progressChanged);
		}

		protected abstract TSharedData CreateSharedData();

		protected virtual void PostLoad(int criticity)
		{
			this.RefreshWindowsGroups();
		}

		protected virtual void PreUnload()
		{
		}

		protected virtual IEnumerator OnGameStarted()
		{
			yield break;
		}

		protected virtual void OnRuntimeStateChanged(FiniteState newState)
		{
			for (int index = 0; index < this.groupsStack.Count; index++)
			{
				this.groupsStack[index].OnRuntimeStateChanged(newState);
			}
		}

		protected void RefreshWindowsGroups()
		{
			TSharedData data = this.CreateSharedData();
			for (int index = 0; index < this.groupsStack.Count; index++)
			{
				this.groupsStack[index].Refresh(data);
			}
		}

		private void Update()
		{
			this.SpecificUpdate();
		}

		private void ObserveRuntime()
		{
			Framework.Runtime.Runtime runtime = this.RuntimeService != null ? this.RuntimeService.Runtime : null;
			if (runtime == this.observedRuntime)
			{
				return;
			}

			if (this.observedRuntime != null)
			{
				this.observedRuntime.FiniteStateMachine.StateChange -= this.FiniteStateMachine_StateChange;
			}

			this.observedRuntime = runtime;
			if (runtime != null)
			{
				runtime.FiniteStateMachine.StateChange += this.FiniteStateMachine_StateChange;
			}
		}

		private void FiniteStateMachine_StateChange(object sender, FiniteStateChangeEventArgs e)
		{
			if (e.Action == FiniteStateChangeAction.Begin)
			{
				this.beganRuntimeState = e.State;
			}
		}

		private TWindowsGroup FindGroupOf(UIWindow window)
		{
			if (window == null)
			{
				return null;
			}

			for (int index = 0; index < this.instantiatedGroups.Count; index++)
			{
				TWindowsGroup group = this.instantiatedGroups[index];
				for (int windowIndex = 0; windowIndex < group.Length; windowIndex++)
				{
					if (group.GetWindow(windowIndex) == window)
					{
						return group;
					}
				}
			}

			return null;
		}
	}
}
