// Stand-in for the framework's action mapper: holds subscriptions and active maps; each frame the key bindings of the active maps set their actions' values from the input service (an axis is bound as its Positive and Negative actions), and actions fire when their keys go down and up or when raised.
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

		private void RaiseActionChange(StaticString actionName, bool down)
		{
			ActionState[] states = down ? new[] { ActionState.Begin, ActionState.Started, ActionState.Pressed, ActionState.Press, ActionState.Down, ActionState.Performed } : new[] { ActionState.End, ActionState.Ended, ActionState.Released, ActionState.Release, ActionState.Up };
			var definition = new ActionDefinition(actionName);
			foreach (var pair in new List<KeyValuePair<ActionSubscriptionID, KeyValuePair<StaticString, KeyValuePair<ActionState, ActionStateCallback>>>>(this.subscriptions))
			{
				ActionState state = pair.Value.Value.Key;
				if (pair.Value.Key == actionName && (state == ActionState.All || Array.IndexOf(states, state) >= 0))
				{
					pair.Value.Value.Value(definition, state == ActionState.All ? states[0] : state);
				}
			}
		}

		protected virtual void Update()
		{
			IInputService inputService = Services.GetService<IInputService>();
			if (inputService == null)
			{
				return;
			}
			var values = new Dictionary<StaticString, float>();
			foreach (StaticString actionMapName in this.activeMaps)
			{
				ActionMapDefinition actionMap = Databases.GetDatabase<ActionMapDefinition>(false).GetValue(actionMapName);
				if (actionMap == null)
				{
					continue;
				}
				foreach (ActionMapDefinition.KeyBinding keyBinding in actionMap.KeyBindings)
				{
					string name = keyBinding.ActionName.ToString();
					float sign = 1f;
					if (name.EndsWith("Positive", StringComparison.Ordinal))
					{
						name = name.Substring(0, name.Length - "Positive".Length);
					}
					else if (name.EndsWith("Negative", StringComparison.Ordinal))
					{
						name = name.Substring(0, name.Length - "Negative".Length);
						sign = -1f;
					}
					var actionName = new StaticString(actionMapName + "." + name);
					bool held = (keyBinding.KeyCode != UnityEngine.KeyCode.None && inputService.GetKey(keyBinding.KeyCode)) || (keyBinding.AltKeyCode != UnityEngine.KeyCode.None && inputService.GetKey(keyBinding.AltKeyCode));
					values.TryGetValue(actionName, out float value);
					values[actionName] = value + (held ? sign : 0f);
				}
			}
			foreach (KeyValuePair<StaticString, float> pair in values)
			{
				ActionID actionID = default(ActionID);
				this.TryGetAction(pair.Key, ref actionID);
				bool wasActive = actionID.Value != 0f;
				actionID.Value = pair.Value;
				if (wasActive != (pair.Value != 0f))
				{
					this.RaiseActionChange(pair.Key, !wasActive);
				}
			}
		}
	}
}
