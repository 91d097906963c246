/*
 * Service contract that adds emulation of keys or of a mouse button from a named action, for a
 * device type and an interaction. Each call takes an optional precondition that defaults to null.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Framework.Interactions;
using Cyrotor.Framework.Input;
using UnityEngine;

namespace Cyrotor.Mercury.Input
{
	public interface IInputEmulationService : IService
	{
		void AddKeyCodeEmulationFromAction(StaticString actionName, KeyCode keycodeToEmulate, InputDeviceID inputDeviceType, InteractionID interactionID, Func<bool> precondition = null);

		/// <summary>
		/// The axis form takes one key for the positive direction and one for the negative.
		/// </summary>
		void AddPositiveAndNegativeKeyCodeEmulationFromAxis(StaticString actionName, KeyCode positiveKeycodeToEmulate, KeyCode negativeKeycodeToEmulate, InputDeviceID inputDeviceType, InteractionID interactionID, Func<bool> precondition = null);

		void AddMouseButtonEmulationFromAction(StaticString actionName, ushort mouseButtonToEmulate, InputDeviceID inputDeviceType, InteractionID interactionID, Func<bool> precondition = null);
	}
}
