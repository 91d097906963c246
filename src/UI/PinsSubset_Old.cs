/*
 * Keeps one pin slot per presentation item of type TInfo and shows pooled pins for the items the
 * subclass accepts through PinMustBeShown. Pins come from the pool or are instantiated from the
 * prefab. Rejected items lose their pin, which waits in hidingPins until its hide ends and is then
 * unbound and pooled. Loading reserves pins, and TryActivate picks the camera layer config and
 * runs a first Refresh. SetPresentationInfo copies new data and reconciles pins, camera moves
 * repeat that reconciliation, and a config with Hide set hides the whole subset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Animation;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Platform;
using Cyrotor.UI.Bridges;
using Cyrotor.UI.Renderers;
using System;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
	public abstract class PinsSubset_Old<TInfo> : IPinsSubset
	{
		StaticString IPinsSubset.Name { get; set; }
		public bool Loaded
		{
			get
			{
				return this.loaded;
			}
		}

		public bool IsActivationPending
		{
			get
			{
				return this.isActivationPending;
			}
		}
		/// <summary>
		/// False while the camera config hides the subset, even though activation stays on, so
		/// OnPreRender and unforced SetPresentationInfo calls do nothing meanwhile.
		/// </summary>
		public bool Activated
		{
			get
			{
				return this.activated && !this.hiddenByConfig;
			}
		}

		public virtual bool AlwaysActivated
		{
			get
			{
				return true;
			}
		}

		public PinsSubsetConfigDefinition PinsSubsetConfigDefinition
		{
			get
			{
				return this.pinsSubsetConfigDefinition;
			}
		}

		public bool IsHiddenByConfig
		{
			get
			{
				return this.hiddenByConfig;
			}
		}

		protected virtual bool RefreshEvenIfCameraNotMoving => false;

		protected Cyrotor.Graphics.CameraGraphicService CameraGraphicService { get; private set; }
		protected virtual Vector2 PinWidthHeight
		{
			get;
			private set;
		}

		/// <summary>
		/// Load stops with a warning, leaving Loaded false, if the prefab is missing or lacks a
		/// Pin&lt;TInfo&gt; component. Otherwise the pin size is read from the prefab, the subclass
		/// load runs, pins are reserved, and only then does Loaded become true.
		/// </summary>
		System.Collections.IEnumerator IPinsSubset.DoPostLoad()
		{
			if (this.pinPrefab == null)
			{
				Cyrotor.Diagnostics.LogWarning("PinsSubset '{0}' has no PinPrefab", GetType().Name);
				yield break;
			}
			if (this.pinPrefab.GetComponent<Pin<TInfo>>() == null)
			{
				Cyrotor.Diagnostics.LogWarning("PinsSubset '{0}' - Prefab has no component Pin<{1}>.", GetType().Name, typeof(TInfo).Name);
				yield break;
			}
			this.PinWidthHeight = this.pinPrefab.transform.GetComponent<Cyrotor.UI.UITransform>().WidthHeight;

			yield return this.DoPostLoad();

			this.ReservePins(this.numberOfPinsToPreload);

			this.loaded = true;
		}

		/// <summary>
		/// The subclass unload runs first, then Loaded is cleared, pooled pins are unloaded and the
		/// config reference is dropped.
		/// </summary>
		void IPinsSubset.PreUnload()
		{
			this.PreUnload();
			this.loaded = false;
			this.UnloadPins();
			this.pinsSubsetConfigDefinition = null;
		}

		void IPinsSubset.SetPinsWindow(IPinsWindow pinsWindow)
		{
			this.pinsWindow = pinsWindow;
		}

		void IPinsSubset.SetConfig(PinsSubsetConfigDefinition pinsSubsetConfigDefinition)
		{
			this.pinsSubsetConfigDefinition = pinsSubsetConfigDefinition;
		}

		public virtual IEnumerator OnPresentationStarted()
		{
			this.CameraGraphicService = RenderContextAccess.GetInstance<CameraGraphicService>();
			yield break;
		}

		public virtual void OnPresentationShuttingDown()
		{
			// Resetting lastConfigIndex makes the next RefreshConfig report a change unless it
			// again finds no matching config (-1).
			this.CameraGraphicService = null;
			this.lastConfigIndex = -1;
		}

		public void OnCameraLayerChanged(global::Cyrotor.Mercury.Data.CameraLayerNames.Enum cameraLayerName, global::Cyrotor.Mercury.Presentation.PresentationCameraController.CameraModifierID cameraLayerModifier)
		{
			// Only a change of the matching config index reaches OnPinsConfigChanged.
			if (this.RefreshConfig(cameraLayerName, cameraLayerModifier))
			{
				this.OnPinsConfigChanged(this.lastConfigIndex);
			}
		}

		public virtual void OnLocalEmpireChange(int localEmpireIndex)
		{ }

		public virtual void OnCursorChange(Cyrotor.Mercury.Presentation.Cursor cursor)
		{ }

		/// <summary>
		/// When the subclass is not ready, activation is marked pending and false is returned. When
		/// ready, the config for the current camera layer is stored, OnActivated runs and Refresh
		/// fills the pins. Returns true only on the call that activates, so an already active
		/// subset returns false.
		/// </summary>
		public bool TryActivate()
		{
			bool activationDone = false;

			if (!this.activated)
			{
				if (IsReadyForActivation() == false)
				{
					this.isActivationPending = true;
				}
				else
				{
					activationDone = true;
					this.isActivationPending = false;
					this.activated = true;
					this.RefreshConfig(Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.CameraLayerName, Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.CameraLayerModifier.ID);
					this.OnActivated();

					this.Refresh();

				}
			}

			return activationDone;
		}

		/// <summary>
		/// Pins are hidden and pooled instantly even when inactive. Only an active subset clears
		/// its data, camera position and data frame, which lets the next frame-based copy run, and
		/// calls OnDeactivated.
		/// </summary>
		public void Deactivate()
		{
			HideAllPins(true);

			if (this.activated)
			{
				this.lastCameraPosition = Vector2.zero;
				this.info.Clear();
				this.infoFrame = -1;
				this.activated = false;
				this.OnDeactivated();
			}
		}

		public void UpdateActivation(bool value)
		{
			if (value)
			{
				this.TryActivate();
			}
			else
			{
				this.Deactivate();
			}
		}

		public void Dirtyfy()
		{
			this.dirty = true;
		}

		/// <summary>
		/// Every call first pools pins whose hide has ended, then runs the subclass update, and
		/// refreshes only if Dirtyfy was called since the last refresh.
		/// </summary>
		public void RefreshIfDirty()
		{
			this.UnbindHidingPinsIfNecessary();
			this.SpecificUpdate();
			if (dirty)
			{
				Refresh();
				this.dirty = false;
			}
		}

		/// <summary>
		/// Pins are reconciled only when the service camera's position differs from the one stored
		/// at the last move, unless the subclass asks for it on every call.
		/// </summary>
		public void OnPreRender(Camera camera, bool hasCameraMoved)
		{
            if (this.Activated && this.CameraGraphicService != null)
            {
                Vector3 cameraPosition = this.CameraGraphicService.Camera.transform.position;
                bool refresh = this.RefreshEvenIfCameraNotMoving || this.lastCameraPosition != cameraPosition;

                if (refresh)
                {
                    this.lastCameraPosition = cameraPosition;
                    this.OnCameraMoved();
                }
            }
		}

		void IPinsSubset.OnVisibilityDataChanged()
		{
			this.Dirtyfy();
		}

		public abstract bool IsReadyForActivation();

		protected virtual IEnumerator DoPostLoad()
		{
			yield break;
		}

		protected virtual void PreUnload()
		{ }

		protected abstract bool PinMustBeShown(TInfo info, int index);

		protected virtual void PostLoadPin(Pin<TInfo> pin)
		{
			pin.PostLoad(this);
		}

		protected virtual void PreUnloadPin(Pin<TInfo> pin)
		{
			pin.PreUnload();
		}

		protected virtual void OnActivated()
		{ }

		protected virtual void OnDeactivated()
		{ }

		protected virtual void SpecificUpdate()
		{ }

		protected virtual void OnPinShown(Pin<TInfo> pin, bool instant)
		{
			if (pin.AlwaysOnForeground == false)
				pin.transform.SetAsFirstSibling();
		}
		protected virtual void OnPinHidden(Pin<TInfo> pin, bool instant)
		{ }

		protected virtual void OnPinRefreshed(Pin<TInfo> pin)
		{ }

		/// <summary>
		/// Index -1 means no config matches, which hides the subset and returns without touching
		/// pins. Otherwise the config's Hide flag sets hiddenByConfig, and every current pin gets
		/// the new index and is shown or hidden to match. Example: moving from a hidden config to
		/// one with Hide false clears the flag, runs Refresh, then makes every pin visible.
		/// </summary>
		protected virtual void OnPinsConfigChanged(int pinsConfigIndex)
		{
			if (pinsConfigIndex == -1)
			{
				if (this.hiddenByConfig == false)
				{
					this.hiddenByConfig = true;
					this.OnHiddenByConfigChanged(this.hiddenByConfig);
				}
				return;
			}

			PinsConfig config = this.pinsSubsetConfigDefinition.Configs[pinsConfigIndex];
			if (this.hiddenByConfig != config.Hide)
			{
				this.hiddenByConfig = config.Hide;
				this.OnHiddenByConfigChanged(this.hiddenByConfig);
			}

			int pinsCounter = this.pins.Count;
			for (int pinIterator = 0; pinIterator < pinsCounter; pinIterator++)
			{
				Pin<TInfo> pin = this.pins.Data[pinIterator];
				if (pin != null)
				{
					pin.OnPinsConfigChanged(pinsConfigIndex);
					pin.UpdateVisibility(to: !this.hiddenByConfig, instant: false);
				}
			}
		}

		/// <summary>
		/// Hiding pools all pins instantly, while unhiding rebuilds them with Refresh.
		/// </summary>
		protected virtual void OnHiddenByConfigChanged(bool hidden)
		{
			if (hidden)
			{
				this.HideAllPins(true);
			}
			else
			{
				this.Refresh();
			}
		}

		protected virtual void OnAllPinsPositionRefreshed()
		{ }

		/// <summary>
		/// Copies at most maximumIndex items, treating a null list as empty. Example: 10 items with
		/// maximumIndex 4 copy items 0 to 3. Setting infoFrame to -1 keeps a later frame-based copy
		/// with a real frame from being skipped.
		/// </summary>
		protected void SetPresentationInfo(IList<TInfo> sourceInfo, int maximumIndex = Int32.MaxValue)
		{
			if (!this.Activated)
				return;

			this.info.Clear();

			var sourceInfoCount = Math.Min((sourceInfo != null ? sourceInfo.Count : 0), maximumIndex);
			for (int i = 0; i < sourceInfoCount; i++)
			{
				this.info.Add(sourceInfo[i]);
			}

			this.infoFrame = -1;
			this.OnPresentationInfoRefreshed();
		}

		/// <summary>
		/// Skips the copy when this frame was already applied or the subset is inactive, unless
		/// force is set. A forced copy while inactive still builds no pins, because
		/// OnPresentationInfoRefreshed checks Activated.
		/// </summary>
		protected void SetPresentationInfo(TInfo[] sourceInfo, int count, int frame, bool force = false)
		{
			if (!force)
			{
				if (frame == this.infoFrame || !this.Activated)
					return;
			}

			this.info.Clear();

			// Only the first count entries are copied, so trailing entries past the valid count
			// are ignored.
			var sourceInfoCount = sourceInfo != null ? Math.Min(count, sourceInfo.Length) : 0;
			for (int i = 0; i < sourceInfoCount; i++)
			{
				this.info.Add(sourceInfo[i]);
			}

			this.infoFrame = frame;
			this.OnPresentationInfoRefreshed();
		}

		protected void SetPresentationInfo(in ArrayWithFrame<TInfo> sourceInfo, bool force = false)
		{
			this.SetPresentationInfo(sourceInfo.Data, sourceInfo.Length, sourceInfo.Frame, force);
		}

		/// <summary>
		/// Reconciles pins with data index by index. A pin still bound to the same data moves rows
		/// if needed and is refreshed. A pin bound to other data is hidden instantly and replaced
		/// by a new one. An item that must not show loses its pin with an animated hide. Positions
		/// are refreshed last.
		/// </summary>
		protected void OnPresentationInfoRefreshed()
		{
			if (this.Activated)
			{
				this.ResizeListOfPinsIfNecessary();

				var infoCount = this.info.Count;
				for (int i = 0; i < infoCount; i++)
				{
					Pin<TInfo> pin = this.pins.Data[i];
					TInfo data = this.info.Data[i];
					if (this.PinMustBeShown(data, i))
					{
						if (pin != null)
						{
							if (pin.IsBoundTo(data))
							{
								// The row is clamped to the rows the window has, so GetPinsRoot
								// gets a valid row.
								int newLineIndex = this.pinsWindow.ClampRowIndex(this.ComputeRowIndex(data, i));
								if (newLineIndex != pin.LineIndex)
								{
									UITransform pinsRoot = this.pinsWindow.GetPinsRoot(newLineIndex);
									pin.transform.SetParent(pinsRoot.transform);
									pin.SetLineIndex(newLineIndex);
								}

								pin.Refresh(data);
								this.OnPinRefreshed(pin);
							}
							else
							{
								this.HidePin(i, true);
								pin = null;
							}
						}
						if (pin == null)
						{
							this.ShowPin(i);
						}
					}
					else if (pin != null)
					{
						this.HidePin(i);
					}
				}

				this.RefreshAllPinsPosition();
			}
		}

		/// <summary>
		/// Nothing is created when the pool already holds count pins or more. New clones are first
		/// instantiated in their pre-allocation rows and pooled, then loaded and post-loaded from
		/// the old pool count onward, so pins already in the pool are not loaded twice.
		/// </summary>
		private void ReservePins(int count)
		{
			int initialPinsPoolCount = this.pinsPool.Count;
			if(initialPinsPoolCount >= count)
			{
				return;
			}
			int lineIndex = 0;
			for (int i = 0; i < count; i++)
			{
				lineIndex = this.pinsWindow.GetRowIndexForPreAllocation(i);

				var clone = this.pinsWindow.GetPinsRoot(lineIndex).InstantiateChild(this.pinPrefab, null).GetComponent<Pin<TInfo>>();
				clone.SetLineIndex(lineIndex);
				this.pinsPool.Add(clone);
				lineIndex++;
			}

			int newPinsPoolCount = this.pinsPool.Count;
			for (int i = initialPinsPoolCount; i < newPinsPoolCount; i++)
			{
				Pin<TInfo> clone = this.pinsPool.Data[i];
				clone.LoadIfNecessary();
				this.PostLoadPin(clone);
			}
		}

		private void UnloadPins()
		{
			for (int pinIterator = this.pinsPool.Count, pinContainerIterator = 0; pinContainerIterator < pinIterator; pinContainerIterator++)
			{
				this.PreUnloadPin(this.pinsPool.Data[pinContainerIterator]);
			}
			this.pinsPool.Clear();
		}

		/// <summary>
		/// A pooled pin already in the requested row is preferred, since it needs no reparenting.
		/// Failing that, the first pooled pin is moved to the row; an empty pool instantiates and
		/// loads a new pin. Example: with pooled pins in rows 0 and 2, a request for row 2 returns
		/// the second unchanged.
		/// </summary>
		private Pin<TInfo> GetOrCreatePin(int lineIndex)
		{
			lineIndex = this.pinsWindow.ClampRowIndex(lineIndex);
			UITransform pinsRoot = this.pinsWindow.GetPinsRoot(lineIndex);

			var pinsCount = this.pinsPool.Count;
			if (pinsCount > 0)
			{
				for (int i = 0; i < pinsCount; i++)
				{
					Pin<TInfo> preCahcedPin = this.pinsPool.Data[i];
					if (preCahcedPin.LineIndex == lineIndex)
					{
						this.pinsPool.RemoveAt(i);
						return preCahcedPin;
					}
				}

				var recycledPin = this.pinsPool.Data[0];
				// A pin already under the target root is logged and first moved to the parent of
				// root 0, so the SetParent below really changes its parent.
				if (recycledPin.UITransform.Parent == pinsRoot)
				{
					Cyrotor.Diagnostics.LogError(string.Format("[HGQC-4753] The pin #{0} from the pool already has the root #{1} as parent", recycledPin, pinsRoot));
					recycledPin.transform.SetParent(this.pinsWindow.GetPinsRoot(0).Parent.transform);
				}
				recycledPin.transform.SetParent(pinsRoot.transform);
				recycledPin.SetLineIndex(lineIndex);
				this.pinsPool.RemoveAt(0);
				return recycledPin;
			}

			var clone = pinsRoot.InstantiateChild(this.pinPrefab, null).GetComponent<Pin<TInfo>>();
			clone.LoadIfNecessary();
			clone.SetLineIndex(lineIndex);

			this.PostLoadPin(clone);
			return clone;
		}

		private void ReleasePin(Pin<TInfo> pin)
		{
			this.pinsPool.Add(pin);
		}

		/// <summary>
		/// Iterates backwards so RemoveAt leaves unvisited indices valid. Only pins whose hide has
		/// fully ended are unbound, given index -1 and pooled; the rest wait for a later call.
		/// </summary>
		private void UnbindHidingPinsIfNecessary()
		{
			for (int i = this.hidingPins.Count - 1; i >= 0; i--)
			{
				Pin<TInfo> pin = this.hidingPins.Data[i];
				if (pin.Visibility == UIAbstractShowable.VisibilityState.Hidden)
				{
					pin.Unbind();
					pin.PresentationInfoIndex = -1;
					this.ReleasePin(pin);
					this.hidingPins.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Reconciles like OnPresentationInfoRefreshed, but every show and hide is instant, and
		/// bound pins are neither refreshed nor moved to another row.
		/// </summary>
		private void OnCameraMoved()
		{
			this.ResizeListOfPinsIfNecessary();

			var infoCount = this.info.Count;
			for (int i = 0; i < infoCount; i++)
			{
				Pin<TInfo> pin = this.pins.Data[i];
				if (this.PinMustBeShown(this.info.Data[i], i))
				{
					if (pin != null && !pin.IsBoundTo(this.info.Data[i]))
					{
						this.HidePin(i, true);
					}

					if (pin == null)
					{
						this.ShowPin(i, true);
					}
				}
				else if(pin != null)
				{
					this.HidePin(i, true);
				}
			}
			this.RefreshAllPinsPosition();
		}

		/// <summary>
		/// Positions only non-null pins that are visible globally, then notifies the subclass.
		/// Without the camera service it logs a warning and positions nothing.
		/// </summary>
		private void RefreshAllPinsPosition()
		{
			if(this.CameraGraphicService == null)
			{
				Cyrotor.UI.Diagnostics.LogWarning("CameraGraphicService is not available and we're trying to refresn the Pins position.");
				return;
			}

			var pinsCount = this.pins.Count;
			for (int i = 0; i < pinsCount; i++)
			{
				Pin<TInfo> pin = this.pins.Data[i];
				if (pin != null && pin.UITransform.VisibleGlobally)
				{
					this.RefreshPinPosition(pin, i);
				}
			}

			this.OnAllPinsPositionRefreshed();
		}

		protected abstract void RefreshPinPosition(Pin<TInfo> pin, int index);
		
		protected abstract int ComputeRowIndex(TInfo info, int index);

		/// <summary>
		/// Keeps pins the same length as info. Growing appends null slots; shrinking starts hiding
		/// the pins past the new end, parks them in hidingPins and removes their slots. Example: 5
		/// pins for 3 items hide pins 3 and 4 and cut the list to 3.
		/// </summary>
		private void ResizeListOfPinsIfNecessary()
		{
			var infoCount = this.info.Count;
			var pinsCount = this.pins.Count;
			var difference = Mathf.Abs(infoCount - pinsCount);

			if (difference == 0)
				return;

			if (pinsCount < infoCount)
			{
				for (int container = 0; container < difference; container++)
				{
					this.pins.Add(null);
				}
			}
			else if (pinsCount > infoCount)
			{
				for (int container = infoCount; container < pinsCount; container++)
				{
					Pin<TInfo> pin = this.pins.Data[container];
					if (pin != null)
					{
						pin.Hide(false);
						this.hidingPins.Add(pin);
					}
				}

				this.pins.RemoveRange(infoCount, difference);
			}
		}

		protected abstract void Refresh();

		/// <summary>
		/// Stores the config index for this layer and modifier and returns whether it differs from
		/// the previous one. Without a config definition it logs an error and reports no change.
		/// </summary>
		private bool RefreshConfig(global::Cyrotor.Mercury.Data.CameraLayerNames.Enum cameraLayerName, global::Cyrotor.Mercury.Presentation.PresentationCameraController.CameraModifierID cameraLayerModifier)
		{
			if (this.pinsSubsetConfigDefinition == null)
			{
				Cyrotor.Diagnostics.LogError(string.Format("PinsSubset '{0}' has no PinsSubsetConfigDefinition", ((IPinsSubset)this).Name));
				return false;
			}
			int configIndex = PinsWindow.FindConfigIndex(this.pinsSubsetConfigDefinition, cameraLayerName, cameraLayerModifier);
			bool configChanged = this.lastConfigIndex != configIndex;
			this.lastConfigIndex = configIndex;

			return configChanged;
		}
		/// <summary>
		/// The pin is fetched for its row, given the config index, its data index and its binding,
		/// and stored in its slot. It is positioned and shown only when the subset is not hidden by
		/// config, but OnPinShown runs either way.
		/// </summary>
		private void ShowPin(int index, bool instant = false)
		{
			int lineIndex = this.ComputeRowIndex(this.info.Data[index], index);
			Pin<TInfo> pin = this.GetOrCreatePin(lineIndex);
			pin.OnPinsConfigChanged(this.lastConfigIndex);
			pin.PresentationInfoIndex = index;
			pin.Bind(this.info.Data[index]);

			this.pins.Data[index] = pin;
			if (this.hiddenByConfig == false)
			{
				this.RefreshPinPosition(pin, index);
				pin.Show(instant);
			}
			this.OnPinShown(pin, instant);
		}

		/// <summary>
		/// The slot is cleared before the hide starts so the index can take a new pin at once; the
		/// old pin waits in hidingPins.
		/// </summary>
		private void HidePin(int index, bool instant = false)
		{
			Pin<TInfo> pin = this.pins.Data[index];
			this.pins.Data[index] = null;
			this.hidingPins.Add(pin);
			pin.Hide(instant);
			this.OnPinHidden(pin, instant);
		}

		private void HideAllPins(bool instant = false)
		{
			var pinsCount = this.pins.Count;
			for (int i = 0; i < pinsCount; i++)
			{
				if (this.pins.Data[i] != null)
				{
					this.HidePin(i, instant);
				}
			}

			// Pins whose hide has already ended are pooled now rather than on a later
			// RefreshIfDirty.
			this.UnbindHidingPinsIfNecessary();
		}

		protected Vector2 defaultPinWidthAndHeightWithoutLine = Vector2.zero;

		protected IPinsWindow pinsWindow;
		/// <summary>
		/// One slot per info item, holding null where no pin is shown for that index.
		/// </summary>
		protected Cyrotor.UI.PerformanceList<Pin<TInfo>> pins;
		[NonSerialized]
		private PerformanceList<Pin<TInfo>> pinsPool;
		[UnityEngine.SerializeField]
		private Transform pinPrefab;
		/// <summary>
		/// Pins that have started hiding but are not pooled yet.
		/// </summary>
		private PerformanceList<Pin<TInfo>> hidingPins;
		private PinsSubsetConfigDefinition pinsSubsetConfigDefinition;
		private PerformanceList<TInfo> info;
		private bool loaded;
		private bool isActivationPending;
		private bool activated;

		private bool hiddenByConfig;
		private bool dirty;

		/// <summary>
		/// -1 when no config matched or none has been computed yet.
		/// </summary>
		private int lastConfigIndex = -1;

		/// <summary>
		/// Frame of the last frame-based copy; -1 when none is held.
		/// </summary>
		private int infoFrame = -1;

		private Vector3 lastCameraPosition = Vector3.zero;

		/// <summary>
		/// Number of pins ReservePins is asked for during load.
		/// </summary>
		[SerializeField]
		private int numberOfPinsToPreload = 3;

		#region Profiler

		protected PinsSubset_Old()
		{
		}

		/// <summary>
		/// Builds profiler sample labels of the form UI|&lt;type name&gt;(Old)|&lt;step&gt;.
		/// </summary>
		private void InitializeSamples()
		{
			var name = this.GetType().Name + "(Old)";
			deactivateSample = "UI|" + name + "|Deactivate";
			hideAllPinsSample = "UI|" + name + "|HideAllPins";
			hidePinSample = "UI|" + name + "|HidePin";
			onCameraMovedSample = "UI|" + name + "|OnCameraMoved";
			onPresentationInfoRefreshedSample = "UI|" + name + "|OnPresentationInfoRefreshed";
			pinMustBeShownSample = "UI|" + name + "|PinMustBeShown";
			pinSetParentSample = "UI|" + name + "|PinSetParent";
			preRenderSample = "UI|" + name + "|PreRender";
			refreshAllPinsPositionSample = "UI|" + name + "|RefreshAllPinsPosition";
			refreshSample = "UI|" + name + "|Refresh";
			refreshIfDirtySample = "UI|" + name + "|RefreshIfDirty";
			refreshPinSample = "UI|" + name + "|RefreshPin";
			refreshPinPositionSample = "UI|" + name + "|RefreshPinPosition";
			showPinSample = "UI|" + name + "|ShowPin";
			specificUpdateSample = "UI|" + name + "|SpecificUpdate";
			tryActivateSample = "UI|" + name + "|TryActivate";
			unbindHidingPinsIfNecessarySample = "UI|" + name + "|UnbindHidingPinsIfNecessary";
		}

		private string deactivateSample;
		private string hideAllPinsSample;
		private string hidePinSample;
		private string onCameraMovedSample;
		private string onPresentationInfoRefreshedSample;
		private string pinMustBeShownSample;
		private string pinSetParentSample;
		private string preRenderSample;
		private string refreshAllPinsPositionSample;
		private string refreshSample;
		private string refreshIfDirtySample;
		private string refreshPinSample;
		private string refreshPinPositionSample;
		private string showPinSample;
		private string specificUpdateSample;
		private string tryActivateSample;
		private string unbindHidingPinsIfNecessarySample;
		#endregion
	}
}
