using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Mercury.UI;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Cyrotor.Mercury {
	/// <summary>
	/// Represents the menu that is displayed during the session setup
	/// </summary>
	public class LoadingScreen : UIPanel
	{
		/// <summary>
		/// Raised with true when showing begins and with false when hiding begins.
		/// </summary>
		public static event Action<bool> VisibilityChanged;

		/// <summary>
		/// Raised with the clamped global progress, from 0 to 1, after each recompute.
		/// </summary>
		public static event Action<float> ProgressChanged;

		/// <summary>
		/// Gets the visibility of the panel
		/// </summary>
		public static bool Visible
		{
			get
			{
				// Reports false when no panel is loaded, even if tags are still held.
				return LoadingScreen.instance != null && LoadingScreen.instance.Shown;
			}
		}

		/// <summary>
		/// Gets the arbitrary progress of the background process that has show the loading screen
		/// </summary>
		public static float Progress
		{
			get
			{
				if (!(LoadingScreen.instance != null))
				{
					return 0f;
				}
				return LoadingScreen.globalProgress;
			}
		}

		/// <summary>Shows the loading screen and starts blocking inputs</summary>
		public static void Lock(string tag)
		{
			if (!string.IsNullOrEmpty(tag) && !LoadingScreen.tags.Contains(tag))
			{
				LoadingScreen.tags.Add(tag);
			}
			LoadingScreen.instance?.Dirtyfy();
			LoadingScreen.instance?.Show(false);
		}

		/// <summary>Hides the loading screen and stops blocking inputs</summary>
		public static void Unlock(string tag)
		{
			if (!string.IsNullOrEmpty(tag))
			{
				LoadingScreen.tags.Remove(tag);
			}
			if (LoadingScreen.tags.Count == 0)
			{
				LoadingScreen.instance?.Hide(false);
				return;
			}
			LoadingScreen.instance?.Dirtyfy();
		}

		public static void SetTitle(string title)
		{
			if (!(LoadingScreen.instance != null))
			{
				return;
			}
		}

		/// <summary>
		/// Sets the relative importance of the progress for the task with the specified name.
		/// </summary>
		public static void SetRange(string taskName, float range)
		{
			if (LoadingScreen.ranges.ContainsKey(taskName))
			{
				LoadingScreen.ranges[taskName] = range;
			}
			else
			{
				LoadingScreen.ranges.Add(taskName, range);
			}
			LoadingScreen.TaskProgression taskProgression;
			if (!LoadingScreen.taskProgressions.TryGetValue(taskName, out taskProgression))
			{
				taskProgression = new LoadingScreen.TaskProgression(taskName);
				taskProgression.Value = 0f;
				taskProgression.MaximumValue = 1f;
				LoadingScreen.taskProgressions.Add(taskName, taskProgression);
			}
			taskProgression.Range = range;
		}

		/// <summary>
		/// Adjusts the ranges so the total is 1
		/// </summary>
		public static void NormalizeRanges()
		{
			if (LoadingScreen.ranges != null && LoadingScreen.ranges.Count > 0)
			{
				float rangeSum = 0f;
				using (Dictionary<string, float>.ValueCollection.Enumerator rangeEnumerator = LoadingScreen.ranges.Values.GetEnumerator())
				{
					while (rangeEnumerator.MoveNext())
					{
						float range = rangeEnumerator.Current;
						rangeSum += range;
					}
				}
				// The keys are copied first, because writing to the dictionary while enumerating
				// its keys would throw.
				string[] rangeKeys = new string[LoadingScreen.ranges.Keys.Count];
				LoadingScreen.ranges.Keys.CopyTo(rangeKeys, 0);
				for (int i = 0; i < rangeKeys.Length; i++)
				{
					string key = rangeKeys[i];
					LoadingScreen.ranges[key] /= rangeSum;
					LoadingScreen.TaskProgression taskProgression;
					if (LoadingScreen.taskProgressions.TryGetValue(key, out taskProgression))
					{
						taskProgression.Range = LoadingScreen.ranges[key];
					}
				}
			}
			LoadingScreen.UpdateGlobalProgress();
		}

		/// <summary>
		/// Sets the progress of the task with the specified name. If no task with the specified name is being tracked, one will be started.
		/// </summary>
		public static void SetProgress(string taskName, float progress)
		{
			LoadingScreen.TaskProgression taskProgression;
			if (!LoadingScreen.taskProgressions.TryGetValue(taskName, out taskProgression))
			{
				taskProgression = new LoadingScreen.TaskProgression(taskName);
				LoadingScreen.taskProgressions.Add(taskName, taskProgression);
				// A task with no registered range keeps the default weight of 1.
				float range = 1f;
				if (LoadingScreen.ranges.TryGetValue(taskName, out range))
				{
					taskProgression.Range = range;
				}
			}
			taskProgression.Value = progress;
			taskProgression.MaximumValue = System.Math.Max(progress, 1f);
			LoadingScreen.UpdateGlobalProgress();
		}

		/// <summary>
		/// Sets the progress of the task with the specified name. Progress is defined by a value and a maximum value.  Use this method to provide a percentage use <see cref="M:Cyrotor.Mercury.LoadingScreen.SetProgress(System.String,System.Single)" />.
		/// </summary>
		public static void SetProgress(string taskName, float value, float maximumValue)
		{
			LoadingScreen.TaskProgression taskProgression;
			if (!LoadingScreen.taskProgressions.TryGetValue(taskName, out taskProgression))
			{
				taskProgression = new LoadingScreen.TaskProgression(taskName);
				LoadingScreen.taskProgressions.Add(taskName, taskProgression);
				float range = 1f;
				if (LoadingScreen.ranges.TryGetValue(taskName, out range))
				{
					taskProgression.Range = range;
				}
			}
			taskProgression.Value = value;
			taskProgression.MaximumValue = maximumValue;
			LoadingScreen.UpdateGlobalProgress();
		}

		/// <summary>
		/// Clear all tags
		/// </summary>
		public static void ClearTags()
		{
			LoadingScreen.tags.Clear();
			// Skipped when no panel is loaded.
			if (LoadingScreen.instance != null)
			{
				LoadingScreen.instance.debugTagsLabel.Text = string.Empty;
			}
		}

		/// <summary>
		/// Clears all tracked tasks.
		/// </summary>
		public static void ClearProgress()
		{
			LoadingScreen.taskProgressions.Clear();
			LoadingScreen.UpdateGlobalProgress();
		}

		/// <summary>
		/// Clears all tracked task ranges.
		/// </summary>
		public static void ClearRanges()
		{
			LoadingScreen.ranges.Clear();
			LoadingScreen.taskProgressions.Clear();
		}

		public static void ChangeBackgroundImage(Sprite sprite, bool nativeSize)
		{
		}

		/// <summary>
		/// Get joined tags with comma.
		/// </summary>
		public static string GetJoinedTags()
		{
			return string.Join(",", LoadingScreen.tags);
		}

		/// <summary>
		/// Loads the resources of the menu
		/// </summary>
		protected override void Load()
		{
			base.Load();
			// The instance is set before the coroutines start, because BeginLoadingIdleInput reads
			// it through the static field.
			LoadingScreen.instance = this;
			Cyrotor.Framework.UnityCoroutine.StartCoroutine(this, new Func<IEnumerator>(this.DoWaitForLocalizationService), new EventHandler<CoroutineExceptionEventArgs>(this.CoroutineException));
			Cyrotor.Framework.UnityCoroutine.StartCoroutine(this, new Func<IEnumerator>(this.DoWaitForSessionService), new EventHandler<CoroutineExceptionEventArgs>(this.CoroutineException));
			Cyrotor.Framework.UnityCoroutine.StartCoroutine(this, new Func<IEnumerator>(this.DoWaitForInteractionService), new EventHandler<CoroutineExceptionEventArgs>(this.CoroutineException));
			Cyrotor.Framework.UnityCoroutine.StartCoroutine(this, new Func<IEnumerator>(this.DoWaitForIdleInputService), new EventHandler<CoroutineExceptionEventArgs>(this.CoroutineException));
			// Shows the screen if Lock was called before this panel loaded.
			if (LoadingScreen.tags.Count > 0)
			{
				base.Show(false);
			}
		}

		/// <summary>
		/// Clears the loaded resources
		/// </summary>
		protected override void Unload()
		{
			this.interactionService = null;
			LoadingScreen.instance = null;
			base.Unload();
		}

		/// <summary>
		/// Number of milliseconds to wait before forcing to stop the idle input.
		/// </summary>
		private const ulong IdleInputTimeout_Millisecond = 600000UL;

		/// <summary>
		/// Actually start displaying the UI window.
		/// </summary>
		/// <param name="instant">True if window should be immediate.</param>
		protected override void OnBeginShow(bool instant)
		{
			IUIService service = Cyrotor.Framework.Services.GetService<IUIService>();
			// Tooltips are toggled only from the in-game UI state onwards.
			if (service != null && service.UIState >= UIState.InGame)
			{
				service.AreTooltipsVisible = false;
			}
			base.OnBeginShow(instant);
			SplashScreen.Visible = false;
			this.TryStartBlockingAllInteractions();
			Action<bool> visibilityChanged = LoadingScreen.VisibilityChanged;
			if (visibilityChanged != null)
			{
				visibilityChanged(true);
			}
			this.maxLoadingBarWidth = this.loadingBarBackground.Width;
			this.BeginLoadingIdleInput();
			this.content.Show();
		}


		/// <summary>
		/// Behavior when show UIElement is complete.
		/// </summary>
		/// <param name="instant">If true, instantly call Implementation, else, in a couroutine.</param>
		protected override void OnEndShow(bool instant)
		{
			base.OnEndShow(instant);
			UIRenderPipelineAsset.ScreensThatHideBackground.Add(this);
		}

		/// <summary>
		/// Actually start hiding the UI window.
		/// </summary>
		/// <param name="instant">True if window should be immediate.</param>

		protected override void OnBeginHide(bool instant)
		{
			// Undoes OnBeginShow and OnEndShow: the content, the background hiding, input
			// blocking, the listeners, idle input and tooltips.
			content.Hide();
			UIRenderPipelineAsset.ScreensThatHideBackground.Remove(this);
			base.OnBeginHide(instant);
			if (this.interactionID != Cyrotor.Framework.Interactions.InteractionID.Zero)
			{
				this.TryStopBlockingAllInteractions();
			}
			Action<bool> visibilityChangedHandler = LoadingScreen.VisibilityChanged;
			if (visibilityChangedHandler != null)
			{
				visibilityChangedHandler(false);
			}
			// Zeroing the width makes the bar draw empty on any refresh while the screen is
			// hidden.
			this.maxLoadingBarWidth = 0f;
			Cyrotor.Framework.Input.IIdleInputService idleInputService = this.idleInputService;
			idleInputService?.EndIdleInput(loadingTag);
			IUIService service = Cyrotor.Framework.Services.GetService<IUIService>();
			if (service != null)
			{
				if (service.UIState >= UIState.InGame)
				{
					service.AreTooltipsVisible = true;
				}
			}
		}

		/// <summary>
		/// Update elements when they are shown on UIElement.
		/// NOTE: Must be called in an UIState otherwize will be overidden.
		/// </summary>
		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();
			this.content.SpecificUpdate();
		}

		/// <summary>
		/// Action that refresh the components on refresh events
		/// </summary>
		protected override void Refresh()
		{
			base.Refresh();
			// Bar width is the background width captured at show time multiplied by the 0 to 1
			// progress.
			this.loadingBar.Width = this.maxLoadingBarWidth * LoadingScreen.globalProgress;
			this.debugTagsLabel.Text = string.Join("\n", LoadingScreen.tags);
			this.debugTasksLabel.Text = LoadingScreen.tasksProgressStringBuilder.ToString();
		}

		/// <summary>
		/// Global progress is the sum of each task's fraction times its weight, clamped to 0 to 1.
		/// For example, tasks at 50% with weight 0.4 and at 100% with weight 0.6 give 0.2 + 0.6 =
		/// 0.8. Unnormalized weights can push the sum past 1, and the clamp then holds it at 1.
		/// </summary>
		private static void UpdateGlobalProgress()
		{
			LoadingScreen.tasksProgressStringBuilder.Clear();
			LoadingScreen.globalProgress = 0f;
			if (LoadingScreen.taskProgressions.Count > 0)
			{
				foreach (KeyValuePair<string, LoadingScreen.TaskProgression> taskEntry in LoadingScreen.taskProgressions)
				{
					float taskRatio = taskEntry.Value.Value / taskEntry.Value.MaximumValue;
					LoadingScreen.tasksProgressStringBuilder.AppendInNewLine(string.Format(string.Format("{0}\t{1}%", taskEntry.Key, (int)(taskRatio * 100f)), Array.Empty<object>()), "\n");
					LoadingScreen.globalProgress += taskRatio * taskEntry.Value.Range;
				}
			}
			LoadingScreen.globalProgress = Mathf.Clamp01(LoadingScreen.globalProgress);
			Action<float> progressChangedHandler = LoadingScreen.ProgressChanged;
			if (progressChangedHandler != null)
			{
				progressChangedHandler(LoadingScreen.globalProgress);
			}
			LoadingScreen.instance?.Dirtyfy();
		}

		private IEnumerator DoWaitForLocalizationService()
		{
			yield return Cyrotor.Framework.Services.DoWaitForBindService<Cyrotor.Framework.Localization.ILocalizationService>();
			UILabel[] labels = base.GetComponentsInChildren<UILabel>();
			int i = 0;
			int labelCount = labels.Length;
			while (i < labelCount)
			{
				// Labels refresh their text once the localization service is bound, in case they
				// were built before it existed.
				labels[i].OnLocalizationChanged();
				i = i + 1;
			}
			yield break;
		}

		private IEnumerator DoWaitForSessionService()
		{
			yield return Cyrotor.Framework.Services.DoWaitForBindService<Cyrotor.Framework.Session.ISessionService>();
			yield break;
		}

		private IEnumerator DoWaitForInteractionService()
		{
			yield return Cyrotor.Framework.Services.DoWaitForBindService<Cyrotor.Framework.Interactions.IInteractionService>(delegate(Cyrotor.Framework.Interactions.IInteractionService service)
			{
				this.interactionService = service;
			});
			// Covers a show that happened before the service was bound, when
			// TryStartBlockingAllInteractions had no service to subscribe to.
			if (base.Shown)
			{
				this.TryStartBlockingAllInteractions();
			}
			yield break;
		}

		private IEnumerator DoWaitForIdleInputService()
		{
			yield return Cyrotor.Framework.Services.DoWaitForBindService<Cyrotor.Framework.Input.IIdleInputService>(delegate(Cyrotor.Framework.Input.IIdleInputService service)
			{
				this.idleInputService = service;
			});
			this.BeginLoadingIdleInput();
			yield break;
		}

		/// <summary>
		/// Begins the idle input for loading
		/// </summary>
		private void BeginLoadingIdleInput()
		{
			// Reads through the static instance, so this throws if no panel is loaded.
			if (LoadingScreen.instance.idleInputService == null)
			{
				return;
			}
			// The loading tag is begun only once, however many times the screen is shown.
			if (LoadingScreen.instance.idleInputService.IsIdleInputActive(LoadingScreen.loadingTag))
			{
				return;
			}
			LoadingScreen.instance.idleInputService.BeginIdleInput(LoadingScreen.loadingTag, IdleInputTimeout_Millisecond);
		}

		/// <summary>
		/// Stops all inputs to trigger components through the <see cref="T:Cyrotor.UI.Space.Shapes.IInputHitSource" />
		/// </summary>
		private void TryStartBlockingAllInteractions()
		{
			// A nonzero ID means a subscription is already held, so a second one is not made.
			if (this.interactionID != Cyrotor.Framework.Interactions.InteractionID.Zero)
			{
				return;
			}
			if (this.interactionService != null)
			{
				// Subscribes with 40 and 1000 as the framework arguments. The handler returns
				// NotHandled for every message.
				this.interactionID = this.interactionService.Subscribe("LoadingScreen", new Cyrotor.Framework.Interactions.InteractionManager.Callback(this.HandleInteractionMessage), 40, 1000);
			}
		}

		/// <summary>
		/// Restore inputs to trigger components through the <see cref="T:Cyrotor.UI.Space.Shapes.IInputHitSource" />
		/// </summary>
		private void TryStopBlockingAllInteractions()
		{
			if (this.interactionID == Cyrotor.Framework.Interactions.InteractionID.Zero)
			{
				return;
			}
			// Unsubscribe hands back the ID to keep, which lets the next show subscribe again.
			this.interactionID = this.interactionService.Unsubscribe(this.interactionID);
		}

		private Cyrotor.Framework.Interactions.InteractionResponse HandleInteractionMessage(ref Cyrotor.Framework.Interactions.Message message)
		{
			return Cyrotor.Framework.Interactions.InteractionResponse.NotHandled;
		}

		private void CoroutineException(object sender, CoroutineExceptionEventArgs args)
		{
			Cyrotor.UI.Diagnostics.LogException(args.Exception, 1);
		}

		/// <summary>
		/// Gets or sets the ID of the global input blocking
		/// </summary>
		private Cyrotor.Framework.Interactions.InteractionID interactionID = Cyrotor.Framework.Interactions.InteractionID.Zero;

		private static List<string> tags = new List<string>();

		private static Dictionary<string, float> ranges = new Dictionary<string, float>();

		private static Dictionary<string, LoadingScreen.TaskProgression> taskProgressions = new Dictionary<string, LoadingScreen.TaskProgression>();

		[SerializeField]
		private UILabel debugTagsLabel;

		[SerializeField]
		private UILabel debugTasksLabel;

		[SerializeField]
		private UITransform loadingBarBackground;

		[SerializeField]
		private UITransform loadingBar;

		[SerializeField]
		private LoadingScreen_Content content;

		private float maxLoadingBarWidth;

		private static float globalProgress = 0f;

		private static string loadingTag = "loading";

		private static LoadingScreen instance = null;

		private static StringBuilder tasksProgressStringBuilder = new StringBuilder();

		private Cyrotor.Framework.Interactions.IInteractionService interactionService;

		private Cyrotor.Framework.Input.IIdleInputService idleInputService;

		private class TaskProgression
		{
			public string LocalizationKey { get; protected internal set; }

			public float MaximumValue { get; protected internal set; }

			public string TaskName { get; protected internal set; }

			public float Value { get; protected internal set; }

			public float Range { get; protected internal set; }

			/// <summary>
			/// The localization key is "%" followed by the task name, cut at the first "||". For
			/// example, "Map||3" gives "%Map".
			/// </summary>
			public TaskProgression(string taskName)
			{
				this.TaskName = taskName;
				this.LocalizationKey = "%" + taskName;
				int separatorIndex = this.LocalizationKey.IndexOf("||");
				if (separatorIndex >= 0)
				{
					this.LocalizationKey = this.LocalizationKey.Substring(0, separatorIndex);
				}
				this.Value = 0f;
				this.MaximumValue = 1f;
				this.Range = 1f;
			}
		}
	}
}
