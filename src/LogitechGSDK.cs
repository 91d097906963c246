/*
 * Drives per-key and zoned keyboard lighting through the vendor's native LED library from a Unity
 * game. The public static methods take effect only in builds that define LOGITECH. They forward to
 * one hidden component, which Initialize creates once the library starts; it holds a palette, a
 * target colour model and a displayed colour model. Main-thread calls change the target, the
 * effect flags or the palette and then signal an AutoResetEvent. A background thread wakes on each
 * signal and runs loading or effect animations in 50 ms ticks, sending the displayed model to the
 * device and blending it toward the target until 60 idle ticks pass, then snaps to the target and
 * waits again. Extension methods translate Unity key codes into bitmap byte offsets and scan-code
 * names, and action-map changes become per-map lists of key pixels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Input;
using UnityEngine;

#pragma warning disable 1591

namespace Cyrotor.Mercury
{
	/// <summary>
	/// Static front end: every public method reaches the component through MonoBehaviour.Instance
	/// with ?., so calls made before Initialize, after a failed LogiLedInit or after shutdown do
	/// nothing.
	/// </summary>
	public static class LogitechGSDK
	{
		/// <summary>
		/// Indexes the palette: Awake sizes the array from this enum's member count and every
		/// lookup casts a member to int, so a new member also needs a default colour in Awake.
		/// </summary>
		public enum ColorKey
		{
			BLACK,
			RGB_SCHEME_0,
			RGB_SCHEME_1,
			RGB_SCHEME_2,
			SHORTCUT,
			LOADING,
		}
		/// <summary>
		/// BLACK paints the target model black; DEFAULT paints it with a three-colour gradient
		/// built from the three RGB_SCHEME palette entries.
		/// </summary>
		public enum ColorScheme
		{
			BLACK,
			DEFAULT,
		}
		/// <summary>
		/// The low byte selects the effect and the high byte carries flags: 0x100 makes the effect
		/// repeat until cleared, 0x200 lets it replace a running animation. NONE clears any pending
		/// effect.
		/// </summary>
		public enum KeyboardEffect : ushort
		{
			NONE = 0x000,
			/// <summary>
			/// 0x101 carries the auto-reset bit, so the thread restarts this sweep after each run
			/// until Set(NONE) is called.
			/// </summary>
			ENDTURN = 1 | 0x100,
			/// <summary>
			/// 0x202 carries the preemption bit, so it may start while another animation runs;
			/// without the auto-reset bit it plays once.
			/// </summary>
			FLASH = 2 | 0x200,
		}
		/// <summary>
		/// Nested component that shadows UnityEngine.MonoBehaviour inside this class, so
		/// AddComponent&lt;MonoBehaviour&gt;() in Initialize adds this type. It owns the lighting
		/// thread and all the state that thread reads.
		/// </summary>
		private class MonoBehaviour : UnityEngine.MonoBehaviour
		{
			/// <summary>
			/// Lighting data for one action map: Pixels holds indexes into the 126-entry key array
			/// (a bitmap byte offset divided by 4); Color starts white.
			/// </summary>
			private class ActionMapping
			{
				public Color Color = Color.white;
				public List<int> Pixels = new List<int>();
			}
			/// <summary>
			/// Colour model of the keyboard: one overall colour, 5 zone colours sent through the
			/// zone call and 126 key colours sent as a bitmap of 4 bytes per key. The gradient and
			/// animation code address KeyColors as block * 21 + position, six blocks of 21.
			/// </summary>
			private class Keyboard
			{
				public Color Color;
				public Color[] ZoneColors;
				public Color[] KeyColors;
				/// <summary>
				/// Shared by all Keyboard instances so Apply does not allocate each tick; Apply is
				/// called only from the lighting thread.
				/// </summary>
				static byte[] bitmap;
				public Keyboard()
				{
					this.ZoneColors = new Color[5];
					this.KeyColors = new Color[126];
				}
				/// <summary>
				/// Moves every colour of src a fraction t toward dst in place and leaves dst
				/// unchanged. With t = 0.066 each tick, a gap of 1.0 shrinks to 0.934 after one
				/// tick and to about 0.017 after 60 ticks.
				/// </summary>
				public static void Lerp(Keyboard src, Keyboard dst, float t)
				{
					src.Color = Color.Lerp(src.Color, dst.Color, t);
					for (int i = 0; i < src.ZoneColors.Length; i++)
					{
						src.ZoneColors[i] = Color.Lerp(src.ZoneColors[i], dst.ZoneColors[i], t);
					}
					for (int j = 0; j < src.KeyColors.Length; j++)
					{
						src.KeyColors[j] = Color.Lerp(src.KeyColors[j], dst.KeyColors[j], t);
					}
				}
				/// <summary>
				/// Sends the model to the hardware: first each zone through the zoned target, then
				/// every key through the per-key target. LogiLedSetTargetDevice comes before each
				/// kind of call because it picks which devices the following calls light.
				/// </summary>
				public void Apply()
				{
					for (int i = 0; i < this.ZoneColors.Length; i++)
					{
						Color color = this.ZoneColors[i];
						global::LogitechGSDK.LogiLedSetTargetDevice(2);
						// Zones are numbered from 1, and channels are passed as whole percentages
						// truncated by the cast: r = 0.5 becomes 50 and 0.999 becomes 99.
						global::LogitechGSDK.LogiLedSetLightingForTargetZone(global::LogitechGSDK.DeviceType.Keyboard, i + 1, (int)(color.r * 100f), (int)(color.g * 100f), (int)(color.b * 100f));
					}
					// Allocates the 504-byte bitmap on first use: 126 keys of 4 bytes each, since
					// 14 * 9 equals 126.
					if (Keyboard.bitmap == null || Keyboard.bitmap.Length != 14 * 9 * 4)
					{
						Keyboard.bitmap = new byte[14 * 9 * 4];
					}
					for (int i = 0; i < 126; i++)
					{
						Color color = this.KeyColors[i];
						// Key i fills bytes i*4 to i*4+3 in blue, green, red, alpha order, so key
						// 21 starts at byte 84. Alpha is always 255, and each channel is scaled
						// from 0..1 to 0..255.
						int in_index = i * 4;
						Keyboard.bitmap[in_index + 0] = (byte)(color.b * 255f);
						Keyboard.bitmap[in_index + 1] = (byte)(color.g * 255f);
						Keyboard.bitmap[in_index + 2] = (byte)(color.r * 255f);
						Keyboard.bitmap[in_index + 3] = 255;
					}
					global::LogitechGSDK.LogiLedSetTargetDevice(4);
					global::LogitechGSDK.LogiLedSetLightingFromBitmap(Keyboard.bitmap);
				}
				/// <summary>
				/// Copies every colour into other's existing arrays. The constructor gives every
				/// model the same array lengths, so the loops stay in range.
				/// </summary>
				public void CopyTo(Keyboard other)
				{
					other.Color = this.Color;
					for (int i = 0; i < this.ZoneColors.Length; i++)
					{
						other.ZoneColors[i] = this.ZoneColors[i];
					}
					for (int i = 0; i < this.KeyColors.Length; i++)
					{
						other.KeyColors[i] = this.KeyColors[i];
					}
				}
				public void Paint(Color color)
				{
					this.Color = color;
					for (int i = 0; i < this.ZoneColors.Length; i++)
					{
						this.ZoneColors[i] = color;
					}
					for (int i = 0; i < this.KeyColors.Length; i++)
					{
						this.KeyColors[i] = color;
					}
				}
				/// <summary>
				/// Builds a three-stop gradient (rgb0 at 0, rgb1 at 0.5, rgb2 at 1) and samples it
				/// across the zones and along the 21 positions of each key block; the overall Color
				/// takes the middle stop.
				/// </summary>
				public void Paint(Color rgb0, Color rgb1, Color rgb2)
				{
					Color = rgb1;
					var gradient = new Gradient();
					var colors = new GradientColorKey[3]
					{
						new GradientColorKey(rgb0, 0f),
						new GradientColorKey(rgb1, 0.5f),
						new GradientColorKey(rgb2, 1f),
					};
					var alpha = new GradientAlphaKey[3]
					{
						new GradientAlphaKey(1f, 0f),
						new GradientAlphaKey(1f, 0.5f),
						new GradientAlphaKey(1f, 1f),
					};
					gradient.SetKeys(colors, alpha);
					for (int i = 0; i < this.ZoneColors.Length; i++)
					{
						// Five zones give times 0, 0.25, 0.5, 0.75 and 1, so the first zone gets
						// rgb0, the middle one rgb1 and the last rgb2.
						float time = i / (float)(this.ZoneColors.Length - 1);
						this.ZoneColors[i] = gradient.Evaluate(time);
					}
					// Position p in 0..20 samples the gradient at p / 20, and that colour goes to
					// all six blocks at index column * 21 + p. The expression column * 126 / 6
					// equals column * 21 because the division follows the multiplication.
					for (int row = 0; row < 126 / 6; row++)
					{
						float time = row / (float)(126 / 6 - 1);
						var color = gradient.Evaluate(time);
						for (int column = 0; column < 6; column++)
						{
							this.KeyColors[column * 126 / 6 + row] = color;
						}
					}
				}
			}
			/// <summary>
			/// Equals 0x100, the flag bit ENDTURN carries; Set tests an effect against it to decide
			/// whether the effect repeats.
			/// </summary>
			public const ushort KeyboardEffectWithAutoReset = (ushort)KeyboardEffect.NONE | (ushort)0x100;
			/// <summary>
			/// Equals 0x200, the flag bit FLASH carries; a pending effect with it may start over a
			/// running animation.
			/// </summary>
			public const ushort KeyboardEffectWithPreemption = (ushort)KeyboardEffect.NONE | (ushort)0x200;
			/// <summary>
			/// The single live component. Awake sets it, quitting or destroying clears it, and
			/// Initialize tests it before creating another.
			/// </summary>
			public static LogitechGSDK.MonoBehaviour Instance;
			/// <summary>
			/// Pixel lists keyed by action map name. Both the add path and the remove path lock the
			/// dictionary itself before changing it.
			/// </summary>
			Dictionary<string, ActionMapping> applicationActionMappings = new Dictionary<string, ActionMapping>();
			Thread thread;
			/// <summary>
			/// Wake-up signal for the lighting thread. ThreadLoop disposes it and sets it to null
			/// when the thread ends, which is why every signal goes through ?.
			/// </summary>
			AutoResetEvent autoResetEvent;
			/// <summary>
			/// Colours indexed by ColorKey. SetScheme reads them when called and the animations
			/// read them on every step, so a change shows at the next animation step or the next
			/// SetScheme call.
			/// </summary>
			Color[] palette;
			ColorScheme applicationColorScheme;
			/// <summary>
			/// Mirrors the loading screen's visibility. While it is true, the thread loops the
			/// loading animation and holds back keyboard effects.
			/// </summary>
			bool applicationLoading;
			/// <summary>
			/// Pending-effect state. Set writes these four fields together, and the thread clears
			/// them together once a non-repeating effect has started.
			/// </summary>
			bool applicationKeyboardEffectIsPending;
			bool applicationKeyboardEffectWithAutoReset;
			bool applicationKeyboardEffectWithPreemption;
			KeyboardEffect applicationSetKeyboardEffect;
			/// <summary>
			/// Displayed model: the only one Apply sends to the device. Animations write into it
			/// directly.
			/// </summary>
			Keyboard keyboard;
			/// <summary>
			/// Target model painted by SetScheme. The thread blends keyboard toward it each tick
			/// and copies it over at the end of each wake-up.
			/// </summary>
			Keyboard keyboard4Blending;
			/// <summary>
			/// Stores one palette entry without repainting, so a new RGB_SCHEME colour reaches the
			/// target model only on the next SetScheme(DEFAULT).
			/// </summary>
			public void SetColor(ColorKey colorKey, Color color)
			{
				palette[(int)colorKey] = color;
			}
			public void LoadKeyBindings()
			{
			}
			/// <summary>
			/// Handles a named map exactly as if the action mapping service had just reported it as
			/// added.
			/// </summary>
			public void LoadKeyBindings(string actionMapName)
			{
				ActionMappingService_ActionMapChange(this, new ActionMapChangeEventArgs(ActionMapChangeAction.Added, actionMapName));
			}
			/// <summary>
			/// Repaints the target model and wakes the thread, so the displayed colours fade to the
			/// new scheme.
			/// </summary>
			public void SetScheme(ColorScheme colorScheme)
			{
				this.applicationColorScheme = colorScheme;
				switch (this.applicationColorScheme)
				{
					case ColorScheme.BLACK:
						{
							this.keyboard4Blending.Paint(Color.black);
							this.autoResetEvent?.Set();
							break;
						}
					case ColorScheme.DEFAULT:
						{
							var rgb1 = this.palette[(int)ColorKey.RGB_SCHEME_0];
							var rgb2 = this.palette[(int)ColorKey.RGB_SCHEME_1];
							var rgb3 = this.palette[(int)ColorKey.RGB_SCHEME_2];
							// Each colour keeps its hue and saturation, but its HSV value is
							// raised to at least 0.2, 0.5 and 0.8 from first to last, so the
							// gradient brightens toward its end. Pure red (value 1) is unchanged,
							// while a middle colour of value 0.3 is raised to 0.5.
							Color.RGBToHSV(rgb1, out var h0, out var s0, out var v0);
							Color.RGBToHSV(rgb2, out var h1, out var s1, out var v1);
							Color.RGBToHSV(rgb3, out var h2, out var s2, out var v2);
							const float threshold0 = 0.2f;
							const float threshold1 = 0.5f;
							const float threshold2 = 0.8f;
							rgb1 = Color.HSVToRGB(h0, s0, Mathf.Max(v0, threshold0));
							rgb2 = Color.HSVToRGB(h1 , s1 , Mathf.Max(v1, threshold1));
							rgb3 = Color.HSVToRGB(h2, s2, Mathf.Max(v2, threshold2));
							// The colour from RGB_SCHEME_0 becomes the gradient start and the one
							// from RGB_SCHEME_2 its end.
							this.keyboard4Blending.Paint(rgb1, rgb2, rgb3);
							this.autoResetEvent?.Set();
							break;
						}
				}
			}
			/// <summary>
			/// Records an effect for the lighting thread to start and wakes the thread. A second
			/// call before the thread acts replaces the first effect.
			/// </summary>
			public void Set(KeyboardEffect keyboardEffect)
			{
				this.applicationSetKeyboardEffect = keyboardEffect;
				// NONE (0) clears the pending flag, which is also how a repeating effect such as
				// ENDTURN is stopped; a sweep already running still finishes.
				this.applicationKeyboardEffectIsPending = keyboardEffect != 0;
				// For ENDTURN, 0x101 & 0x100 is nonzero, so it repeats; for FLASH, 0x202 & 0x100
				// is zero, so it plays once.
				this.applicationKeyboardEffectWithAutoReset = this.applicationKeyboardEffectIsPending && ((ushort)keyboardEffect & KeyboardEffectWithAutoReset) != 0;
				this.applicationKeyboardEffectWithPreemption = this.applicationKeyboardEffectIsPending && ((ushort)keyboardEffect & KeyboardEffectWithPreemption) != 0;
				this.autoResetEvent?.Set();
			}
			protected virtual void Awake()
			{
				// The palette length follows the enum's member count, six entries here.
				var colorKeys = Enum.GetValues(typeof(ColorKey));
				this.palette = new Color[colorKeys.Length];
				palette[(int)ColorKey.BLACK] = new Color(0.0f, 0.0f, 0.0f);
				palette[(int)ColorKey.RGB_SCHEME_0] = new Color(1.0f, 0.0f, 0.0f);
				palette[(int)ColorKey.RGB_SCHEME_1] = new Color(1.0f, 1.0f, 0.0f);
				palette[(int)ColorKey.RGB_SCHEME_2] = new Color(1.0f, 1.0f, 1.0f);
				palette[(int)ColorKey.SHORTCUT] = new Color(1.0f, 1.0f, 1.0f);
				palette[(int)ColorKey.LOADING] = new Color(1.0f, 1.0f, 1.0f);
				this.keyboard = new Keyboard();
				this.keyboard.Paint(Color.black);
				this.keyboard4Blending = new Keyboard();
				this.keyboard4Blending.Paint(Color.black);
				Instance = this;
				// The event exists before the thread starts, and IsBackground lets the process
				// exit without waiting for the thread.
				this.autoResetEvent = new AutoResetEvent(false);
				this.thread = new Thread(new ParameterizedThreadStart(this.ThreadLoop));
				this.thread.Name = "Cyrotor.Mercury.Logitech.MonoBehaviour";
				this.thread.IsBackground = true;
				this.thread.Start();
				// Removing before adding keeps the handler from being attached twice.
				LoadingScreen.VisibilityChanged -= this.LoadingScreen_VisibilityChanged;
				LoadingScreen.VisibilityChanged += this.LoadingScreen_VisibilityChanged;
				// Applies the current visibility at once instead of waiting for the next change
				// event.
				if (LoadingScreen.Visible)
				{
					LoadingScreen_VisibilityChanged(true);
				}
				// Subscribes to action map changes only after the service is bound, through
				// DoWaitForActionMappingService.
				UnityCoroutine.StartCoroutine(this, this.DoWaitForActionMappingService);
			}
			/// <summary>
			/// Stops the thread and closes the library. ThreadLoop catches the abort, and its
			/// finally block disposes the wake-up event.
			/// </summary>
			protected virtual void OnApplicationQuit()
			{
				LoadingScreen.VisibilityChanged -= this.LoadingScreen_VisibilityChanged;
				if (this.thread != null)
				{
					if (this.thread.IsAlive)
					{
						this.thread.Abort();
						this.thread = null;
					}
				}
				global::LogitechGSDK.LogiLedShutdown();
				Instance = null;
			}
			/// <summary>
			/// Detaches both event handlers and stops the thread. Instance is cleared only if it
			/// still refers to this component, so a newer instance is left in place.
			/// </summary>
			protected virtual void OnDestroy()
			{
				LoadingScreen.VisibilityChanged -= this.LoadingScreen_VisibilityChanged;
				var actionMappingService = Services.GetService<IActionMappingService>();
				if (actionMappingService != null)
				{
					actionMappingService.ActionMapChange -= this.ActionMappingService_ActionMapChange;
				}
				if (this.thread != null && this.thread.IsAlive)
				{
					this.thread.Abort();
				}
				this.thread = null;
				if (Instance == this)
				{
					Instance = null;
				}
			}
			void LoadingScreen_VisibilityChanged(bool visible)
			{
				this.applicationLoading = visible;
				this.autoResetEvent?.Set();
			}
			/// <summary>
			/// The wake-up event is created in Awake before this thread starts, so signals sent
			/// before the first wait are kept.
			/// </summary>
			private void ThreadLoop(object parameter)
			{
				Coroutine coroutine = null;
				try
				{
					while (true)
					{
						// Sleeps until a setter signals. Several signals sent before the wait
						// count as one, because the event resets itself when it releases the
						// thread.
						this.autoResetEvent.WaitOne();
						// Idle countdown: it drops only on ticks with nothing to start or run, so
						// the thread stays awake until 60 such 50 ms ticks, about 3 seconds, have
						// passed.
						int count = 60;
						const int milliseconds = 50;
						while (count > 0)
						{
							// While loading with no animation, this branch is taken every tick and
							// the countdown does not move. With a scheme other than BLACK the
							// loading sweep starts, and each time it ends it starts again for as
							// long as loading lasts.
							if (this.applicationLoading && coroutine == null)
							{
								if (this.applicationColorScheme != ColorScheme.BLACK)
								{
									coroutine = Coroutine.StartCoroutine<int>(this.DoLoading, milliseconds);
								}
							}
							else if (!this.applicationLoading && applicationKeyboardEffectIsPending && (coroutine == null || this.applicationKeyboardEffectWithPreemption))
							{
								// An effect starts only when not loading, and over a running
								// animation only if it carries the preemption flag; the previous
								// coroutine is then dropped unfinished.
								coroutine = Coroutine.StartCoroutine<KeyboardEffect, int>(this.DoKeyboardEffect, applicationSetKeyboardEffect, milliseconds);
								// A non-repeating effect clears its pending state once started; a
								// repeating one stays pending and starts again after each run
								// ends.
								if (!this.applicationKeyboardEffectWithAutoReset)
								{
									applicationSetKeyboardEffect = KeyboardEffect.NONE;
									applicationKeyboardEffectIsPending = false;
									applicationKeyboardEffectWithAutoReset = false;
									applicationKeyboardEffectWithPreemption = false;
								}
							}
							else if (coroutine != null)
							{
								// The animation is stepped from this thread and dropped once
								// IsFinished is true, which frees a later tick to start the next
								// one.
								coroutine.Run();
								if (coroutine.IsFinished)
								{
									coroutine = null;
								}
							}
							else
							{
								--count;
							}
							// Each tick sends the displayed colours to the device, then blends
							// them 6.6% toward the target for the next tick. An animation's writes
							// therefore show first and then fade toward the target.
							this.keyboard.Apply();
							Keyboard.Lerp(this.keyboard, this.keyboard4Blending, 0.066f);
							Thread.Sleep(milliseconds);
						}
						// After the idle ticks the blend is still about 1.7% short, so the target
						// is copied over and sent once more before waiting again.
						this.keyboard4Blending.CopyTo(this.keyboard);
						this.keyboard.Apply();
					}
				}
				catch (ThreadAbortException)
				{
				}
				catch (Exception ex)
				{
					// Any other exception is logged and ends the thread for good; because the
					// event is then null, later signals do nothing.
					Diagnostics.LogException(ex);
				}
				finally
				{
					// Runs after an abort and after an error alike. The setters reach the event
					// through ?., so they do nothing once it is gone.
					this.autoResetEvent.Dispose();
					this.autoResetEvent = null;
				}
			}
			/// <summary>
			/// Animation coroutine for one effect, stepped by ThreadLoop every 50 ms.
			/// </summary>
			IEnumerator DoKeyboardEffect(KeyboardEffect keyboardEffect, int milliseconds)
			{
				switch(keyboardEffect)
				{
					case KeyboardEffect.ENDTURN:
						{
							var time = 0.0f;
							// ENDTURN lasts 2 seconds of simulated time; 50 ms steps give about 40
							// frames.
							var deltaTime = milliseconds / 1000.0f;
							while (time < 2.0f)
							{
								// The highlight is almost entirely the LOADING colour: a 99% lerp
								// away from RGB_SCHEME_2.
								var color = Color.Lerp(this.palette[(int)ColorKey.RGB_SCHEME_2], this.palette[(int)ColorKey.LOADING], 0.99f);
								this.keyboard.Color = color;
								// The zone index is 5 * time / 2, truncated, so at time 1.0 zone 2
								// lights. Time stays below 2, which keeps the index within 0..4.
								var index = (int)((float)this.keyboard.ZoneColors.Length * time / 2.0f);
								color = Color.Lerp(this.keyboard4Blending.ZoneColors[index], this.palette[(int)ColorKey.LOADING], 0.99f);
								this.keyboard.ZoneColors[index] = color;
								const int columns = 6;
								const int rows = 126 / columns;
								// The position is 21 * time / 2, truncated, so at time 1.0 it is
								// 10; it stays within 0..20.
								var row = (int)((rows * time / 2.0f));
								// Takes the target colour at block 0's position and pushes it 99%
								// toward LOADING, then writes it to that position in all six
								// blocks. Earlier positions fade back through the thread's
								// blending, which leaves a moving band.
								color = Color.Lerp(this.keyboard4Blending.KeyColors[row], this.palette[(int)ColorKey.LOADING], 0.99f);
								for (int column = 0; column < columns; ++column)
								{
									var index1 = column * rows + row;
									this.keyboard.KeyColors[index1] = color;
								}
								time += deltaTime;
								yield return null;
							}
							break;
						}
					case KeyboardEffect.FLASH:
						{
							// FLASH paints the whole displayed model white in one step; the
							// thread's blending then fades it back to the target.
							this.keyboard.Paint(Color.white);
							break;
						}
				}
				// One more yield, so the coroutine ends one step after its effect.
				yield return null;
			}
			/// <summary>
			/// The same sweep as ENDTURN, but over 1 second (about 20 steps). Zone = (int)(5 *
			/// time) and position = (int)(21 * time), so at time 0.5 zone 2 and position 10 light
			/// up.
			/// </summary>
			IEnumerator DoLoading(int milliseconds)
			{
				var time = 0.0f;
				var deltaTime = milliseconds / 1000.0f;
				while (time < 1.0f)
				{
					var color = Color.Lerp(this.palette[(int)ColorKey.RGB_SCHEME_2], this.palette[(int)ColorKey.LOADING], 0.99f);
					this.keyboard.Color = color;
					var index = (int)((float)this.keyboard.ZoneColors.Length * time);
					color = Color.Lerp(this.keyboard4Blending.ZoneColors[index], this.palette[(int)ColorKey.LOADING], 0.99f);
					this.keyboard.ZoneColors[index] = color;
					const int columns = 6;
					const int rows = 126 / columns;
					var row = (int)((rows * time));
					color = Color.Lerp(this.keyboard4Blending.KeyColors[row], this.palette[(int)ColorKey.LOADING], 0.99f);
					for(int column = 0; column < columns; ++column)
					{
						var index1 = column * rows + row;
						this.keyboard.KeyColors[index1] = color;
					}
					time += deltaTime;
					yield return null;
				}
			}
			/// <summary>
			/// Waits for the action mapping service to be bound, then subscribes to its map
			/// changes; OnDestroy unsubscribes.
			/// </summary>
			IEnumerator DoWaitForActionMappingService()
			{
				yield return Services.DoWaitForBindService<IActionMappingService>(delegate(IActionMappingService service)
				{
					service.ActionMapChange += this.ActionMappingService_ActionMapChange;
				});
			}
			/// <summary>
			/// Keeps applicationActionMappings in step with the service: Added builds a pixel list
			/// for the map, Removed drops it, and each actual change wakes the thread.
			/// </summary>
			void ActionMappingService_ActionMapChange(object sender, ActionMapChangeEventArgs e)
			{
				switch(e.Action)
				{
					case ActionMapChangeAction.Added:
						{
							var actionMappingService = Services.GetService<IActionMappingService>();
							if (actionMappingService != null)
							{
								ActionMapDefinition actionMap = null;
								// An unknown map name stores nothing.
								if (actionMappingService.TryGetActionMap(e.ActionMapName, ref actionMap))
								{
									var accessibility = actionMap.Accessibility;
									var applicationVersion = Cyrotor.Framework.Application.Version;
									// Maps whose accessibility is below the running application's
									// are ignored.
									if (accessibility >= applicationVersion.Accessibility)
									{
										var actionMapping = new ActionMapping();
										// Bindings are listed as "map;action", so for a map named
										// Map the binding "Map;Fire" gives the action name Fire.
										var prefix = $"{e.ActionMapName};";
										foreach (var bindingName in actionMappingService.EnumerateKeyBindings().Where(bindingName => bindingName.StartsWith(prefix)))
										{
											var actionName = bindingName.Substring(prefix.Length);
											ActionMapDefinition.KeyBinding keyBinding = default(ActionMapDefinition.KeyBinding);
											if (actionMappingService.TryGetActionKeyBinding(e.ActionMapName, actionName, ref keyBinding))
											{
												// Keys with no bitmap slot are skipped. The byte
												// offset shifted right by 2 is the key index, so
												// offset 84 gives key 21.
												if (keyBinding.KeyCode.ToBitmapByteOffset(out var offset))
												{
													actionMapping.Pixels.Add(offset >> 2);
												}
											}
										}
										// A map with no mappable keys stores nothing. break leaves
										// the switch, so an entry from an earlier Added event for
										// the same name stays as it was.
										if (actionMapping.Pixels.Count == 0)
										{
											break;
										}
										lock(applicationActionMappings)
										{
											// A second Added for the same map replaces the earlier
											// list.
											applicationActionMappings[e.ActionMapName] = actionMapping;
											this.autoResetEvent?.Set();
										}
									}
								}
							}
							break;
						}
					case ActionMapChangeAction.Removed:
						{
							lock(applicationActionMappings)
							{
								// Removing an unknown name neither changes the dictionary nor
								// wakes the thread.
								if (applicationActionMappings.ContainsKey(e.ActionMapName))
								{
									applicationActionMappings.Remove(e.ActionMapName);
									this.autoResetEvent?.Set();
								}
							}
							break;
						}
				}
			}
		}
		/// <summary>
		/// Gives the byte offset of a key's first byte in the 504-byte lighting bitmap, always a
		/// multiple of 4. Keys not listed return false with offset 0; Escape also yields 0, so
		/// callers must test the result, not the offset.
		/// </summary>
		public static bool ToBitmapByteOffset(this KeyCode keyCode, out int offset)
		{
			switch (keyCode)
			{
				case KeyCode.Escape: offset = 0; return true;
				case KeyCode.F1: offset = 4; return true;
				case KeyCode.F2: offset = 8; return true;
				case KeyCode.F3: offset = 12; return true;
				case KeyCode.F4: offset = 16; return true;
				case KeyCode.F5: offset = 20; return true;
				case KeyCode.F6: offset = 24; return true;
				case KeyCode.F7: offset = 28; return true;
				case KeyCode.F8: offset = 32; return true;
				case KeyCode.F9: offset = 36; return true;
				case KeyCode.F10: offset = 40; return true;
				case KeyCode.F11: offset = 44; return true;
				case KeyCode.F12: offset = 48; return true;
				case KeyCode.Print: offset = 52; return true;
				case KeyCode.ScrollLock: offset = 56; return true;
				case KeyCode.Pause: offset = 60; return true;
				case KeyCode.Tilde: offset = 84; return true;
				case KeyCode.Alpha1: offset = 88; return true;
				case KeyCode.Alpha2: offset = 92; return true;
				case KeyCode.Alpha3: offset = 96; return true;
				case KeyCode.Alpha4: offset = 100; return true;
				case KeyCode.Alpha5: offset = 104; return true;
				case KeyCode.Alpha6: offset = 108; return true;
				case KeyCode.Alpha7: offset = 112; return true;
				case KeyCode.Alpha8: offset = 116; return true;
				case KeyCode.Alpha9: offset = 120; return true;
				case KeyCode.Alpha0: offset = 124; return true;
				case KeyCode.Minus: offset = 128; return true;
				case KeyCode.Equals: offset = 132; return true;
				case KeyCode.Backspace: offset = 136; return true;
				case KeyCode.Insert: offset = 140; return true;
				case KeyCode.Home: offset = 144; return true;
				case KeyCode.PageUp: offset = 148; return true;
				case KeyCode.Numlock: offset = 152; return true;
				case KeyCode.KeypadDivide: offset = 156; return true;
				case KeyCode.KeypadMultiply: offset = 160; return true;
				case KeyCode.KeypadMinus: offset = 164; return true;
				case KeyCode.Tab: offset = 168; return true;
				case KeyCode.A: offset = 256; return true;
				case KeyCode.B: offset = 360; return true;
				case KeyCode.C: offset = 352; return true;
				case KeyCode.D: offset = 264; return true;
				case KeyCode.E: offset = 180; return true;
				case KeyCode.F: offset = 268; return true;
				case KeyCode.G: offset = 272; return true;
				case KeyCode.H: offset = 276; return true;
				case KeyCode.I: offset = 200; return true;
				case KeyCode.J: offset = 280; return true;
				case KeyCode.K: offset = 284; return true;
				case KeyCode.L: offset = 288; return true;
				case KeyCode.M: offset = 368; return true;
				case KeyCode.N: offset = 364; return true;
				case KeyCode.O: offset = 204; return true;
				case KeyCode.P: offset = 208; return true;
				case KeyCode.Q: offset = 172; return true;
				case KeyCode.R: offset = 184; return true;
				case KeyCode.S: offset = 260; return true;
				case KeyCode.T: offset = 188; return true;
				case KeyCode.U: offset = 196; return true;
				case KeyCode.V: offset = 356; return true;
				case KeyCode.W: offset = 176; return true;
				case KeyCode.X: offset = 348; return true;
				case KeyCode.Y: offset = 192; return true;
				case KeyCode.Z: offset = 344; return true;
				case KeyCode.LeftBracket: offset = 212; return true;
				case KeyCode.RightBracket: offset = 216; return true;
				case KeyCode.Backslash: offset = 220; return true;
				case KeyCode.Delete: offset = 224; return true;
				case KeyCode.End: offset = 228; return true;
				case KeyCode.PageDown: offset = 232; return true;
				case KeyCode.Keypad1: offset = 404; return true;
				case KeyCode.Keypad2: offset = 408; return true;
				case KeyCode.Keypad3: offset = 412; return true;
				case KeyCode.Keypad4: offset = 320; return true;
				case KeyCode.Keypad5: offset = 324; return true;
				case KeyCode.Keypad6: offset = 328; return true;
				case KeyCode.Keypad7: offset = 236; return true;
				case KeyCode.Keypad8: offset = 240; return true;
				case KeyCode.Keypad9: offset = 244; return true;
				case KeyCode.Keypad0: offset = 492; return true;
				case KeyCode.KeypadPlus: offset = 248; return true;
				case KeyCode.CapsLock: offset = 252; return true;
				case KeyCode.Semicolon: offset = 292; return true;
				case KeyCode.BackQuote: offset = 296; return true;
				case KeyCode.Return: offset = 304; return true;
				case KeyCode.LeftShift: offset = 336; return true;
				case KeyCode.Comma: offset = 372; return true;
				case KeyCode.Period: offset = 376; return true;
				case KeyCode.Slash: offset = 380; return true;
				case KeyCode.RightShift: offset = 388; return true;
				case KeyCode.UpArrow: offset = 396; return true;
				case KeyCode.KeypadEnter: offset = 416; return true;
				case KeyCode.LeftControl: offset = 420; return true;
				case KeyCode.LeftWindows: offset = 424; return true;
				case KeyCode.LeftAlt: offset = 428; return true;
				case KeyCode.Space: offset = 440; return true;
				case KeyCode.RightAlt: offset = 464; return true;
				case KeyCode.RightWindows: offset = 468; return true;
				case KeyCode.RightControl: offset = 476; return true;
				case KeyCode.LeftArrow: offset = 480; return true;
				case KeyCode.DownArrow: offset = 484; return true;
				case KeyCode.RightArrow: offset = 488; return true;
				case KeyCode.KeypadPeriod: offset = 496; return true;
			}
			offset = 0;
			return false;
		}
		/// <summary>
		/// Maps a Unity key code to the library's scan-code name. Keys not listed return false with
		/// the enum's default value 0, which no named member has.
		/// </summary>
		public static bool ToKeyboardNames(this KeyCode keyCode, out global::LogitechGSDK.keyboardNames keyboardName)
		{
			switch(keyCode)
			{
				case KeyCode.Escape: keyboardName = global::LogitechGSDK.keyboardNames.ESC; return true;
				case KeyCode.F1: keyboardName = global::LogitechGSDK.keyboardNames.F1; return true;
				case KeyCode.F2: keyboardName = global::LogitechGSDK.keyboardNames.F2; return true;
				case KeyCode.F3: keyboardName = global::LogitechGSDK.keyboardNames.F3; return true;
				case KeyCode.F4: keyboardName = global::LogitechGSDK.keyboardNames.F4; return true;
				case KeyCode.F5: keyboardName = global::LogitechGSDK.keyboardNames.F5; return true;
				case KeyCode.F6: keyboardName = global::LogitechGSDK.keyboardNames.F6; return true;
				case KeyCode.F7: keyboardName = global::LogitechGSDK.keyboardNames.F7; return true;
				case KeyCode.F8: keyboardName = global::LogitechGSDK.keyboardNames.F8; return true;
				case KeyCode.F9: keyboardName = global::LogitechGSDK.keyboardNames.F9; return true;
				case KeyCode.F10: keyboardName = global::LogitechGSDK.keyboardNames.F10; return true;
				case KeyCode.F11: keyboardName = global::LogitechGSDK.keyboardNames.F11; return true;
				case KeyCode.F12: keyboardName = global::LogitechGSDK.keyboardNames.F12; return true;
				case KeyCode.Print: keyboardName = global::LogitechGSDK.keyboardNames.PRINT_SCREEN; return true;
				case KeyCode.ScrollLock: keyboardName = global::LogitechGSDK.keyboardNames.SCROLL_LOCK; return true;
				case KeyCode.Pause: keyboardName = global::LogitechGSDK.keyboardNames.PAUSE_BREAK; return true;
				case KeyCode.Tilde: keyboardName = global::LogitechGSDK.keyboardNames.TILDE; return true;
				case KeyCode.Alpha1: keyboardName = global::LogitechGSDK.keyboardNames.ONE; return true;
				case KeyCode.Alpha2: keyboardName = global::LogitechGSDK.keyboardNames.TWO; return true;
				case KeyCode.Alpha3: keyboardName = global::LogitechGSDK.keyboardNames.THREE; return true;
				case KeyCode.Alpha4: keyboardName = global::LogitechGSDK.keyboardNames.FOUR; return true;
				case KeyCode.Alpha5: keyboardName = global::LogitechGSDK.keyboardNames.FIVE; return true;
				case KeyCode.Alpha6: keyboardName = global::LogitechGSDK.keyboardNames.SIX; return true;
				case KeyCode.Alpha7: keyboardName = global::LogitechGSDK.keyboardNames.SEVEN; return true;
				case KeyCode.Alpha8: keyboardName = global::LogitechGSDK.keyboardNames.EIGHT; return true;
				case KeyCode.Alpha9: keyboardName = global::LogitechGSDK.keyboardNames.NINE; return true;
				case KeyCode.Alpha0: keyboardName = global::LogitechGSDK.keyboardNames.ZERO; return true;
				case KeyCode.Minus: keyboardName = global::LogitechGSDK.keyboardNames.MINUS; return true;
				case KeyCode.Equals: keyboardName = global::LogitechGSDK.keyboardNames.EQUALS; return true;
				case KeyCode.Backspace: keyboardName = global::LogitechGSDK.keyboardNames.BACKSPACE; return true;
				case KeyCode.Insert: keyboardName = global::LogitechGSDK.keyboardNames.INSERT; return true;
				case KeyCode.Home: keyboardName = global::LogitechGSDK.keyboardNames.HOME; return true;
				case KeyCode.PageUp: keyboardName = global::LogitechGSDK.keyboardNames.PAGE_UP; return true;
				case KeyCode.Numlock: keyboardName = global::LogitechGSDK.keyboardNames.NUM_LOCK; return true;
				case KeyCode.KeypadDivide: keyboardName = global::LogitechGSDK.keyboardNames.NUM_SLASH; return true;
				case KeyCode.KeypadMultiply: keyboardName = global::LogitechGSDK.keyboardNames.NUM_ASTERISK; return true;
				case KeyCode.KeypadMinus: keyboardName = global::LogitechGSDK.keyboardNames.NUM_MINUS; return true;
				case KeyCode.Tab: keyboardName = global::LogitechGSDK.keyboardNames.TAB; return true;
				case KeyCode.A: keyboardName = global::LogitechGSDK.keyboardNames.A; return true;
				case KeyCode.B: keyboardName = global::LogitechGSDK.keyboardNames.B; return true;
				case KeyCode.C: keyboardName = global::LogitechGSDK.keyboardNames.C; return true;
				case KeyCode.D: keyboardName = global::LogitechGSDK.keyboardNames.D; return true;
				case KeyCode.E: keyboardName = global::LogitechGSDK.keyboardNames.E; return true;
				case KeyCode.F: keyboardName = global::LogitechGSDK.keyboardNames.F; return true;
				case KeyCode.G: keyboardName = global::LogitechGSDK.keyboardNames.G; return true;
				case KeyCode.H: keyboardName = global::LogitechGSDK.keyboardNames.H; return true;
				case KeyCode.I: keyboardName = global::LogitechGSDK.keyboardNames.I; return true;
				case KeyCode.J: keyboardName = global::LogitechGSDK.keyboardNames.J; return true;
				case KeyCode.K: keyboardName = global::LogitechGSDK.keyboardNames.K; return true;
				case KeyCode.L: keyboardName = global::LogitechGSDK.keyboardNames.L; return true;
				case KeyCode.M: keyboardName = global::LogitechGSDK.keyboardNames.M; return true;
				case KeyCode.N: keyboardName = global::LogitechGSDK.keyboardNames.N; return true;
				case KeyCode.O: keyboardName = global::LogitechGSDK.keyboardNames.O; return true;
				case KeyCode.P: keyboardName = global::LogitechGSDK.keyboardNames.P; return true;
				case KeyCode.Q: keyboardName = global::LogitechGSDK.keyboardNames.Q; return true;
				case KeyCode.R: keyboardName = global::LogitechGSDK.keyboardNames.R; return true;
				case KeyCode.S: keyboardName = global::LogitechGSDK.keyboardNames.S; return true;
				case KeyCode.T: keyboardName = global::LogitechGSDK.keyboardNames.T; return true;
				case KeyCode.U: keyboardName = global::LogitechGSDK.keyboardNames.U; return true;
				case KeyCode.V: keyboardName = global::LogitechGSDK.keyboardNames.V; return true;
				case KeyCode.W: keyboardName = global::LogitechGSDK.keyboardNames.W; return true;
				case KeyCode.X: keyboardName = global::LogitechGSDK.keyboardNames.X; return true;
				case KeyCode.Y: keyboardName = global::LogitechGSDK.keyboardNames.Y; return true;
				case KeyCode.Z: keyboardName = global::LogitechGSDK.keyboardNames.Z; return true;
				case KeyCode.LeftBracket: keyboardName = global::LogitechGSDK.keyboardNames.OPEN_BRACKET; return true;
				case KeyCode.RightBracket: keyboardName = global::LogitechGSDK.keyboardNames.CLOSE_BRACKET; return true;
				case KeyCode.Backslash: keyboardName = global::LogitechGSDK.keyboardNames.BACKSLASH; return true;
				case KeyCode.Delete: keyboardName = global::LogitechGSDK.keyboardNames.KEYBOARD_DELETE; return true;
				case KeyCode.End: keyboardName = global::LogitechGSDK.keyboardNames.END; return true;
				case KeyCode.PageDown: keyboardName = global::LogitechGSDK.keyboardNames.PAGE_DOWN; return true;
				case KeyCode.Keypad1: keyboardName = global::LogitechGSDK.keyboardNames.NUM_ONE; return true;
				case KeyCode.Keypad2: keyboardName = global::LogitechGSDK.keyboardNames.NUM_TWO; return true;
				case KeyCode.Keypad3: keyboardName = global::LogitechGSDK.keyboardNames.NUM_THREE; return true;
				case KeyCode.Keypad4: keyboardName = global::LogitechGSDK.keyboardNames.NUM_FOUR; return true;
				case KeyCode.Keypad5: keyboardName = global::LogitechGSDK.keyboardNames.NUM_FIVE; return true;
				case KeyCode.Keypad6: keyboardName = global::LogitechGSDK.keyboardNames.NUM_SIX; return true;
				case KeyCode.Keypad7: keyboardName = global::LogitechGSDK.keyboardNames.NUM_SEVEN; return true;
				case KeyCode.Keypad8: keyboardName = global::LogitechGSDK.keyboardNames.NUM_EIGHT; return true;
				case KeyCode.Keypad9: keyboardName = global::LogitechGSDK.keyboardNames.NUM_NINE; return true;
				case KeyCode.Keypad0: keyboardName = global::LogitechGSDK.keyboardNames.NUM_ZERO; return true;
				case KeyCode.KeypadPlus: keyboardName = global::LogitechGSDK.keyboardNames.NUM_PLUS; return true;
				case KeyCode.CapsLock: keyboardName = global::LogitechGSDK.keyboardNames.CAPS_LOCK; return true;
				case KeyCode.Semicolon: keyboardName = global::LogitechGSDK.keyboardNames.SEMICOLON; return true;
				case KeyCode.BackQuote: keyboardName = global::LogitechGSDK.keyboardNames.APOSTROPHE; return true;
				case KeyCode.Return: keyboardName = global::LogitechGSDK.keyboardNames.ENTER; return true;
				case KeyCode.LeftShift: keyboardName = global::LogitechGSDK.keyboardNames.LEFT_SHIFT; return true;
				case KeyCode.Comma: keyboardName = global::LogitechGSDK.keyboardNames.COMMA; return true;
				case KeyCode.Period: keyboardName = global::LogitechGSDK.keyboardNames.PERIOD; return true;
				case KeyCode.Slash: keyboardName = global::LogitechGSDK.keyboardNames.FORWARD_SLASH; return true;
				case KeyCode.RightShift: keyboardName = global::LogitechGSDK.keyboardNames.RIGHT_SHIFT; return true;
				case KeyCode.UpArrow: keyboardName = global::LogitechGSDK.keyboardNames.ARROW_UP; return true;
				case KeyCode.KeypadEnter: keyboardName = global::LogitechGSDK.keyboardNames.NUM_ENTER; return true;
				case KeyCode.LeftControl: keyboardName = global::LogitechGSDK.keyboardNames.LEFT_CONTROL; return true;
				case KeyCode.LeftWindows: keyboardName = global::LogitechGSDK.keyboardNames.LEFT_WINDOWS; return true;
				case KeyCode.LeftAlt: keyboardName = global::LogitechGSDK.keyboardNames.LEFT_ALT; return true;
				case KeyCode.Space: keyboardName = global::LogitechGSDK.keyboardNames.SPACE; return true;
				case KeyCode.RightAlt: keyboardName = global::LogitechGSDK.keyboardNames.RIGHT_ALT; return true;
				case KeyCode.RightWindows: keyboardName = global::LogitechGSDK.keyboardNames.RIGHT_WINDOWS; return true;
				case KeyCode.RightControl: keyboardName = global::LogitechGSDK.keyboardNames.RIGHT_CONTROL; return true;
				case KeyCode.LeftArrow: keyboardName = global::LogitechGSDK.keyboardNames.ARROW_LEFT; return true;
				case KeyCode.DownArrow: keyboardName = global::LogitechGSDK.keyboardNames.ARROW_DOWN; return true;
				case KeyCode.RightArrow: keyboardName = global::LogitechGSDK.keyboardNames.ARROW_RIGHT; return true;
				case KeyCode.KeypadPeriod: keyboardName = global::LogitechGSDK.keyboardNames.NUM_PERIOD; return true;
			}
			keyboardName = default(global::LogitechGSDK.keyboardNames);
			return false;
		}
		/// <summary>
		/// When LOGITECH is not defined where a call is compiled, the call to this method and to
		/// the other front-end methods is removed, together with the evaluation of its arguments.
		/// </summary>
		[Conditional("LOGITECH")]
		public static void Initialize()
		{
			// Unity's bool conversion treats a destroyed component as false, so a new one can be
			// created after the old one is destroyed.
			if (!MonoBehaviour.Instance)
			{
				// If the library does not start, no component is created and every other front-end
				// call does nothing.
				bool initialized = global::LogitechGSDK.LogiLedInit();
				UnityEngine.Debug.Log(string.Format("LogiLedInit = {0}", initialized));
				if (initialized)
				{
					int major = 0;
					int minor = 0;
					int build = 0;
					global::LogitechGSDK.LogiLedGetSdkVersion(ref major, ref minor, ref build);
					UnityEngine.Debug.Log(string.Format("LogiLedGetSdkVersion = {0}.{1}.{2}", major, minor, build));
					// A new GameObject is active, so the component's Awake runs inside
					// AddComponent, and Instance and the thread already exist when Initialize
					// returns.
					var instance = new GameObject("LogitechGSDK.MonoBehaviour");
					instance.AddComponent<MonoBehaviour>();
				}
			}
		}
		[Conditional("LOGITECH")]
		public static void LoadKeyBindings()
		{
			MonoBehaviour.Instance?.LoadKeyBindings();
		}
		[Conditional("LOGITECH")]
		public static void LoadKeyBindings(string actionMapNAme)
		{
			MonoBehaviour.Instance?.LoadKeyBindings(actionMapNAme);
		}
		[Conditional("LOGITECH")]
		public static void LoadPalette()
		{
			// The palette name comes from the registry, with Palette_Standard when none is stored.
			var paletteName = Cyrotor.Framework.Application.Registry.GetValue<string>(Registers.PaletteName, "Palette_Standard");
			var database = Databases.GetDatabase<Data.PaletteDefinition>();
			if (database != null)
			{
				var paletteDefinition = database.GetValue(new StaticString(paletteName));
				if (paletteDefinition != null)
				{
					// Only the first MajorEmpiresColors entry is used: secondary colour to the
					// gradient start, primary to the middle, tertiary to the end.
					if (paletteDefinition.MajorEmpiresColors != null && paletteDefinition.MajorEmpiresColors.Length != 0)
					{
						SetColor(ColorKey.RGB_SCHEME_0, paletteDefinition.MajorEmpiresColors[0].SecondaryColor);
						SetColor(ColorKey.RGB_SCHEME_1, paletteDefinition.MajorEmpiresColors[0].PrimaryColor);
						SetColor(ColorKey.RGB_SCHEME_2, paletteDefinition.MajorEmpiresColors[0].TertiaryColor);
					}
				}
			}
		}
		[Conditional("LOGITECH")]
		public static void SetColor(ColorKey colorKey, Color color)
		{
			MonoBehaviour.Instance?.SetColor(colorKey, color);
		}
		[Conditional("LOGITECH")]
		public static void SetScheme(ColorScheme colorScheme)
		{
			MonoBehaviour.Instance?.SetScheme(colorScheme);
		}
		[Conditional("LOGITECH")]
		public static void Set(KeyboardEffect keyboardEffect)
		{
			MonoBehaviour.Instance?.Set(keyboardEffect);
		}
	}
}

/// <summary>
/// Entry points of the keyboard vendor's lighting library (a Windows-only native DLL). Only the
/// static front end above calls them, and only in builds that define LOGITECH.
/// </summary>
public static class LogitechGSDK
{
	/// <summary>
	/// Name of the native library. DllImport resolves it when the first entry point is called, not
	/// when the class loads.
	/// </summary>
	private const string DllName = "LogitechLedEnginesWrapper";
	/// <summary>
	/// Device kinds that zone lighting addresses.
	/// </summary>
	public enum DeviceType
	{
		/// <summary>
		/// Keyboard.Apply passes this value with every zone call.
		/// </summary>
		Keyboard = 0x0,
	}
	/// <summary>
	/// Keys named by their keyboard scan code; extended keys add 0x100.
	/// </summary>
	public enum keyboardNames
	{
		ESC = 0x01,
		F1 = 0x3b,
		F2 = 0x3c,
		F3 = 0x3d,
		F4 = 0x3e,
		F5 = 0x3f,
		F6 = 0x40,
		F7 = 0x41,
		F8 = 0x42,
		F9 = 0x43,
		F10 = 0x44,
		F11 = 0x57,
		F12 = 0x58,
		PRINT_SCREEN = 0x137,
		SCROLL_LOCK = 0x46,
		PAUSE_BREAK = 0x145,
		TILDE = 0x29,
		ONE = 0x02,
		TWO = 0x03,
		THREE = 0x04,
		FOUR = 0x05,
		FIVE = 0x06,
		SIX = 0x07,
		SEVEN = 0x08,
		EIGHT = 0x09,
		NINE = 0x0a,
		ZERO = 0x0b,
		MINUS = 0x0c,
		EQUALS = 0x0d,
		BACKSPACE = 0x0e,
		INSERT = 0x152,
		HOME = 0x147,
		PAGE_UP = 0x149,
		NUM_LOCK = 0x45,
		NUM_SLASH = 0x135,
		/// <summary>
		/// Shares base code 0x37 with PRINT_SCREEN (0x137); only the 0x100 bit tells the two apart.
		/// </summary>
		NUM_ASTERISK = 0x37,
		NUM_MINUS = 0x4a,
		TAB = 0x0f,
		Q = 0x10,
		W = 0x11,
		E = 0x12,
		R = 0x13,
		T = 0x14,
		Y = 0x15,
		U = 0x16,
		I = 0x17,
		O = 0x18,
		P = 0x19,
		OPEN_BRACKET = 0x1a,
		CLOSE_BRACKET = 0x1b,
		BACKSLASH = 0x2b,
		KEYBOARD_DELETE = 0x153,
		END = 0x14f,
		PAGE_DOWN = 0x151,
		NUM_SEVEN = 0x47,
		NUM_EIGHT = 0x48,
		NUM_NINE = 0x49,
		NUM_PLUS = 0x4e,
		CAPS_LOCK = 0x3a,
		A = 0x1e,
		S = 0x1f,
		D = 0x20,
		F = 0x21,
		G = 0x22,
		H = 0x23,
		J = 0x24,
		K = 0x25,
		L = 0x26,
		SEMICOLON = 0x27,
		APOSTROPHE = 0x28,
		ENTER = 0x1c,
		NUM_FOUR = 0x4b,
		NUM_FIVE = 0x4c,
		NUM_SIX = 0x4d,
		LEFT_SHIFT = 0x2a,
		Z = 0x2c,
		X = 0x2d,
		C = 0x2e,
		V = 0x2f,
		B = 0x30,
		N = 0x31,
		M = 0x32,
		COMMA = 0x33,
		PERIOD = 0x34,
		FORWARD_SLASH = 0x35,
		RIGHT_SHIFT = 0x36,
		ARROW_UP = 0x148,
		NUM_ONE = 0x4f,
		NUM_TWO = 0x50,
		NUM_THREE = 0x51,
		NUM_ENTER = 0x11c,
		LEFT_CONTROL = 0x1d,
		LEFT_WINDOWS = 0x15b,
		LEFT_ALT = 0x38,
		SPACE = 0x39,
		RIGHT_ALT = 0x138,
		RIGHT_WINDOWS = 0x15c,
		RIGHT_CONTROL = 0x11d,
		ARROW_LEFT = 0x14b,
		ARROW_DOWN = 0x150,
		ARROW_RIGHT = 0x14d,
		NUM_ZERO = 0x52,
		NUM_PERIOD = 0x53,
	}
	/// <summary>
	/// Starts the lighting library; false when no device or library answers.
	/// </summary>
	[DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
	public static extern bool LogiLedInit();
	/// <summary>
	/// Reads the library's version.
	/// </summary>
	[DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
	public static extern bool LogiLedGetSdkVersion(ref int majorNum, ref int minorNum, ref int buildNum);
	/// <summary>
	/// Chooses which kind of device (flags: 2 zoned colour, 4 per-key colour) the next calls light.
	/// </summary>
	[DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
	public static extern bool LogiLedSetTargetDevice(int targetDevice);
	/// <summary>
	/// Lights one zone of a device with percentages (0..100) per channel.
	/// </summary>
	[DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
	public static extern bool LogiLedSetLightingForTargetZone(DeviceType deviceType, int zone, int redPercentage, int greenPercentage, int bluePercentage);
	/// <summary>
	/// Lights every key from a bitmap of 4 bytes (B, G, R, A) a key.
	/// </summary>
	[DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
	public static extern bool LogiLedSetLightingFromBitmap(byte[] bitmap);
	/// <summary>
	/// Stops the lighting library.
	/// </summary>
	[DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
	public static extern void LogiLedShutdown();
}
