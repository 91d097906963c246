// Stand-in for the framework's input action mapping service.
using System;

namespace Cyrotor.Framework.Input
{
	public interface IActionMappingService : IService
	{
		event EventHandler<ActionMapChangeEventArgs> ActionMapChange;

		ActionSubscriptionID Subscribe(ActionMapper.ActionStateCallback callback, StaticString actionName, ActionState actionState);

		void Unsubscribe(ActionSubscriptionID actionSubscriptionID);

		Interactions.InteractionID Activate(StaticString actionMapName, ushort group, ushort priority);

		void Deactivate(StaticString actionMapName);

		bool TryGetActionMap(StaticString actionMapName, ref ActionMapDefinition actionMap);

		System.Collections.Generic.IEnumerable<string> EnumerateKeyBindings();

		bool TryGetAction(StaticString actionName, ref ActionID actionID);

		bool TryGetActionKeyBinding(StaticString actionMapName, StaticString actionName, ref ActionMapDefinition.KeyBinding keyBinding);

		bool TryGetActionKeyBinding(string actionMapName, string actionName, out ActionMapDefinition.KeyBinding keyBinding);
	}
}
