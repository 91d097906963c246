// Stand-in for the framework's interaction manager: hands input messages to subscribers by group and priority.
using System.Collections;
using System.Collections.Generic;

namespace Cyrotor.Framework.Interactions
{
	public class InteractionManager : Manager, IInteractionService, IInputVirtualisationService
	{
		private readonly List<Subscription> subscriptions = new List<Subscription>();

		private int nextIdentifier;

		public delegate InteractionResponse Callback(ref Message message);

		public InteractionID Subscribe(string name, Callback callback, ushort group, ushort priority)
		{
			var subscription = new Subscription(new InteractionID(++this.nextIdentifier), name, callback, group, priority);
			this.subscriptions.Add(subscription);
			this.subscriptions.Sort((left, right) => left.Group != right.Group ? left.Group.CompareTo(right.Group) : left.Priority.CompareTo(right.Priority));
			return subscription.InteractionID;
		}

		public UnityEngine.Vector2 VirtualMousePosition { get; private set; }

		public void SetVirtualMousePosition(UnityEngine.Vector2 position)
		{
			this.VirtualMousePosition = position;
		}

		public InteractionID Unsubscribe(InteractionID interactionID)
		{
			this.subscriptions.RemoveAll(subscription => subscription.InteractionID == interactionID);
			return InteractionID.Zero;
		}

		public InteractionResponse PostMessage(ref Message message)
		{
			foreach (Subscription subscription in this.subscriptions.ToArray())
			{
				InteractionResponse response = subscription.Callback(ref message);
				if (response == InteractionResponse.FullyHandled || response == InteractionResponse.Handled || response == InteractionResponse.Stop)
				{
					return response;
				}
			}
			return InteractionResponse.NotHandled;
		}

		protected override IEnumerator DoBindServices()
		{
			Services.AddService<IInteractionService>(this);
			Services.AddService<IInputVirtualisationService>(this);
			yield return base.DoBindServices();
		}

		private sealed class Subscription
		{
			public Subscription(InteractionID interactionID, string name, Callback callback, ushort group, ushort priority)
			{
				this.InteractionID = interactionID;
				this.Name = name;
				this.Callback = callback;
				this.Group = group;
				this.Priority = priority;
			}

			public InteractionID InteractionID { get; }

			public string Name { get; }

			public Callback Callback { get; }

			public ushort Group { get; }

			public ushort Priority { get; }
		}
	}
}
