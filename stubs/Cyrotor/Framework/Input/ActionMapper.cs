// Stand-in for the framework's action mapper: holds subscriptions and active maps; actions fire when raised.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cyrotor.Framework.Input
{
	public class ActionMapper : Manager, IActionMappingService
	{
		public delegate void ActionStateCallback(ActionDefinition actionDefinition, ActionState actionState);

		private readonly Dictionary<ActionSubscriptionID, KeyValuePair<StaticString, KeyValuePair<ActionState, ActionStateCallback>>> subscriptions = new Dictionary<ActionSubscriptionID, KeyValuePair<StaticString, KeyValuePair<ActionState, ActionStateCallback>>>();

		private readonly Dictionary<StaticString, ActionID> actions = new Dictionary<StaticString, ActionID>();

		private readonly HashSet<StaticString> activeMaps = new HashSet<StaticString>();

		private int activations;

		public event EventHandler<ActionMapChangeEventArgs> ActionMapChange;

		public ActionSubscriptionID Subscribe(ActionStateCallback callback, StaticString actionName, ActionState actionState)
		{
			ActionSubscriptionID identifier = ActionSubscriptionID.NewID();
			this.subscriptions[identifier] = new KeyValuePair<StaticString, KeyValuePair<ActionState, ActionStateCallback>>(actionName, new KeyValuePair<ActionState, ActionStateCallback>(actionState, callback));
			return identifier;
		}

		public void Unsubscribe(ActionSubscriptionID actionSubscriptionID)
		{
			this.subscriptions.Remove(actionSubscriptionID);
		}

		public Interactions.InteractionID Activate(StaticString actionMapName, ushort group, ushort priority)
		{
			if (actionMapName != null && this.activeMaps.Add(actionMapName))
			{
				this.ActionMapChange?.Invoke(this, new ActionMapChangeEventArgs(ActionMapChangeAction.Added, actionMapName));
			}
			return new Interactions.InteractionID(++this.activations);
		}

		public void Deactivate(StaticString actionMapName)
		{
			if (actionMapName != null && this.activeMaps.Remove(actionMapName))
			{
				this.ActionMapChange?.Invoke(this, new ActionMapChangeEventArgs(ActionMapChangeAction.Removed, actionMapName));
			}
		}

		public bool TryGetActionMap(StaticString actionMapName, ref ActionMapDefinition actionMap)
		{
			ActionMapDefinition found = Databases.GetDatabase<ActionMapDefinition>(false).GetValue(actionMapName);
			if (found == null)
			{
				return false;
			}
			actionMap = found;
			return true;
		}

		public IEnumerable<string> EnumerateKeyBindings()
		{
			foreach (ActionMapDefinition actionMap in Databases.GetDatabase<ActionMapDefinition>(false).GetValues())
			{
				foreach (ActionMapDefinition.KeyBinding keyBinding in actionMap.KeyBindings)
				{
					yield return actionMap.Name + "/" + keyBinding.ActionName;
				}
			}
		}

		public bool IsActive(StaticString actionMapName)
		{
			return actionMapName != null && this.activeMaps.Contains(actionMapName);
		}

		public bool TryGetAction(StaticString actionName, ref ActionID actionID)
		{
			if (StaticString.IsNullOrEmpty(actionName))
			{
				return false;
			}
			if (!this.actions.TryGetValue(actionName, out ActionID found))
			{
				found = new ActionID(actionName);
				this.actions.Add(actionName, found);
			}
			actionID = found;
			return true;
		}

		public bool TryGetActionKeyBinding(StaticString actionMapName, StaticString actionName, ref ActionMapDefinition.KeyBinding keyBinding)
		{
			return false;
		}

		public bool TryGetActionKeyBinding(string actionMapName, string actionName, out ActionMapDefinition.KeyBinding keyBinding)
		{
			keyBinding = default(ActionMapDefinition.KeyBinding);
			return this.TryGetActionKeyBinding(new StaticString(actionMapName), new StaticString(actionName), ref keyBinding);
		}

		public void RaiseAction(StaticString actionName, ActionState actionState)
		{
			var definition = new ActionDefinition(actionName);
			foreach (var pair in new List<KeyValuePair<ActionSubscriptionID, KeyValuePair<StaticString, KeyValuePair<ActionState, ActionStateCallback>>>>(this.subscriptions))
			{
				if (pair.Value.Key == actionName && (pair.Value.Value.Key == actionState || pair.Value.Value.Key == ActionState.All))
				{
					pair.Value.Value.Value(definition, actionState);
				}
			}
		}

		protected override IEnumerator DoBindServices()
		{
			Services.AddService<IActionMappingService>(this);
			yield return base.DoBindServices();
		}
	}
}
