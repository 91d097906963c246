/*
 * Wraps the framework's automation assertions in a static class and adds checks for the runtime
 * state machine, for timeouts measured by a Stopwatch, and for UI components found by path.
 * IsTrue, IsFalse, IsNotNull and Fail forward straight to the framework Assert, aliased as
 * AssertionApi. Each timeout check does nothing while time remains; once the limit is reached it
 * runs an optional callback, takes a screenshot and fails, so it can be called on every poll. The
 * nested UI class resolves components through UI.GetComponent and asserts on whether they exist,
 * are visible or are interactive.
 */
using System;
using System.Collections;
using Cyrotor.Framework.Automation;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Maps;
using Cyrotor.UI.Success;
using Cyrotor.UI.Text;
using Cyrotor.Framework;
using Cyrotor.Mercury.UI;

using AssertionApi = Cyrotor.Framework.Automation.Assert;

namespace Cyrotor.Mercury.Automation
{
    public static class Assert
    {
        /// <summary>
        /// Builds the timeout message lazily. CheckTimeout invokes it only once the timeout has
        /// expired, so no text is built on the polls that pass.
        /// </summary>
        internal delegate string GetMessageFunc();

        /// <summary>
        /// Fails the running automation unless condition holds; the message is formatted from
        /// format and args.
        /// </summary>
        public static void IsTrue(bool condition, string format = null, params object[] args)
        {
            AssertionApi.IsTrue(condition, format, args);
        }

        /// <summary>
        /// Fails the running automation if condition holds.
        /// </summary>
        public static void IsFalse(bool condition, string format = null, params object[] args)
        {
            AssertionApi.IsFalse(condition, format, args);
        }

        /// <summary>
        /// Fails the running automation if value is null.
        /// </summary>
        public static void IsNotNull(object value, string format = null, params object[] args)
        {
            AssertionApi.IsNotNull(value, format, args);
        }

        /// <summary>
        /// Fails the running automation with a message.
        /// </summary>
        public static void Fail(string message)
        {
            AssertionApi.Fail(message);
        }

        /// <summary>
        /// Asserts in order that the runtime service, its runtime and its state machine are
        /// non-null. It then checks that the current state is T or derives from it, which is an
        /// "is" test, and the failure message names both the actual and expected type.
        /// </summary>
        internal static void CheckRuntimeState<T>() where T : Cyrotor.Mercury.Runtime.RuntimeState
        {
            var runtimeService = Services.GetService<IRuntimeService>();
            AssertionApi.IsNotNull(runtimeService);
            AssertionApi.IsNotNull(runtimeService.Runtime);
            AssertionApi.IsNotNull(runtimeService.Runtime.FiniteStateMachine);
            AssertionApi.IsTrue(runtimeService.Runtime.FiniteStateMachine.CurrentState is T, "Invalid runtime state '{0}'; expected runtime state should have been '{1}'.", runtimeService.Runtime.FiniteStateMachine.CurrentState.GetType().Name, typeof(T).Name);
        }

        internal static void CheckTimeout(double timeout, Stopwatch stopwatch, string message = null, Action onFail = null)
        {
            // The bound is inclusive. With a timeout of 30, a reading of exactly 30.0 elapsed
            // seconds already fails, and any shorter reading returns without effect.
            if (stopwatch.Elapsed.TotalSeconds >= timeout)
            {
                // onFail runs before the screenshot, so the captured image shows the state after
                // the callback.
                onFail?.Invoke();
                // The braces belong to a plain string, not an interpolated one, so TakeScreenshot
                // receives the placeholder text exactly as written.
                Operations.TakeScreenshot("Timeout_{elapsedTime}");
                AssertionApi.Fail("Operation has timed out: " + (string.IsNullOrEmpty(message) ? "No message." : message));
            }
        }

        /// <summary>
        /// Same steps as the string overload, except the message comes from messageFunc, which is
        /// called only after the screenshot, on the failing path.
        /// </summary>
        internal static void CheckTimeout(double timeout, Stopwatch stopwatch, GetMessageFunc messageFunc, Action onFail = null)
        {
            if (stopwatch.Elapsed.TotalSeconds >= timeout)
            {
                onFail?.Invoke();
                Operations.TakeScreenshot("Timeout_{elapsedTime}");
                var message = messageFunc();
                AssertionApi.Fail("Operation has timed out: " + (string.IsNullOrEmpty(message) ? "No message." : message));
            }
        }

        /// <summary>
        /// Coroutine variant that also quick-saves before failing. The save is yielded, so it
        /// completes before Fail runs. Nothing happens unless the caller iterates the enumerator,
        /// for example with yield return.
        /// </summary>
        internal static IEnumerator CheckTimeoutWithSave(double timeout, Stopwatch stopwatch, string message = null, Action onFail = null)
        {
            if (stopwatch.Elapsed.TotalSeconds >= timeout)
            {
                onFail?.Invoke();
                Operations.TakeScreenshot("Timeout_{elapsedTime}");
                yield return Operations.InGame.DoQuickSave();
                AssertionApi.Fail("Operation has timed out: " + (string.IsNullOrEmpty(message) ? "No message." : message));
            }

            // Reached only when the timeout has not expired, since Fail above ends the failing
            // path. The coroutine then yields a single null step.
            yield return null;
        }

        /// <summary>
        /// The visibility and interactivity checks use the lookup result without a null test. If no
        /// component is found at the path, they throw instead of failing an assertion; Exists and
        /// IsInteractable are the checks that report a null lookup as an assertion.
        /// </summary>
        public static class UI
        {
            internal static void Exists(Cyrotor.Mercury.Automation.UI.Path path)
            {
                AssertionApi.IsNotNull(Cyrotor.Mercury.Automation.UI.GetComponent<UIComponent>(path));
            }

            internal static void Exists(Cyrotor.Mercury.Automation.UI.Path path, string format, params object[] parameters)
            {
                AssertionApi.IsNotNull(Cyrotor.Mercury.Automation.UI.GetComponent<UIComponent>(path), format, parameters);
            }

            internal static void IsVisible(Cyrotor.Mercury.Automation.UI.Path path)
            {
                AssertionApi.IsTrue((Cyrotor.Mercury.Automation.UI.GetComponent<UIComponent>(path)).UITransform.VisibleSelf);
            }

            internal static void IsVisible(Cyrotor.Mercury.Automation.UI.Path path, string format, params object[] parameters)
            {
                AssertionApi.IsTrue((Cyrotor.Mercury.Automation.UI.GetComponent<UIComponent>(path)).UITransform.VisibleSelf, format, parameters);
            }

            internal static void IsInvisible(Cyrotor.Mercury.Automation.UI.Path path)
            {
                AssertionApi.IsFalse((Cyrotor.Mercury.Automation.UI.GetComponent<UIComponent>(path)).UITransform.VisibleSelf);
            }

            internal static void IsInvisible(Cyrotor.Mercury.Automation.UI.Path path, string format, params object[] parameters)
            {
                AssertionApi.IsFalse((Cyrotor.Mercury.Automation.UI.GetComponent<UIComponent>(path)).UITransform.VisibleSelf, format, parameters);
            }

            /// <summary>
            /// "Interactable" only means that the component at path implements IUIInteractable.
            /// IsInteractive below instead reads that component's current IsInteractive flag.
            /// </summary>
            internal static void IsInteractable(Cyrotor.Mercury.Automation.UI.Path path)
            {
                AssertionApi.IsNotNull(Cyrotor.Mercury.Automation.UI.GetComponent<IUIInteractable>(path));
            }

            internal static void IsInteractable(Cyrotor.Mercury.Automation.UI.Path path, string format, params object[] parameters)
            {
                AssertionApi.IsNotNull(Cyrotor.Mercury.Automation.UI.GetComponent<IUIInteractable>(path), format, parameters);
            }

            internal static void IsInteractive(Cyrotor.Mercury.Automation.UI.Path path)
            {
                AssertionApi.IsTrue(Cyrotor.Mercury.Automation.UI.GetComponent<IUIInteractable>(path).IsInteractive);
            }

            internal static void IsInteractive(Cyrotor.Mercury.Automation.UI.Path path, string format, params object[] parameters)
            {
                AssertionApi.IsTrue(Cyrotor.Mercury.Automation.UI.GetComponent<IUIInteractable>(path).IsInteractive, format, parameters);
            }

            internal static void IsNonInteractive(Cyrotor.Mercury.Automation.UI.Path path)
            {
                AssertionApi.IsFalse(Cyrotor.Mercury.Automation.UI.GetComponent<IUIInteractable>(path).IsInteractive);
            }

            internal static void IsNonInteractive(Cyrotor.Mercury.Automation.UI.Path path, string format, params object[] parameters)
            {
                AssertionApi.IsFalse(Cyrotor.Mercury.Automation.UI.GetComponent<IUIInteractable>(path).IsInteractive, format, parameters);
            }
        }
    }
}
