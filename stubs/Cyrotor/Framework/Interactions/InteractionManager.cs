// Stand-in for the framework's interaction manager: hands input messages to subscribers by group and priority; each frame the mouse (device 2) of the input service posts its position, its wheel and its buttons going down and up.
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

		protected virtual void Update()
		{
			Input.IInputService inputService = Services.GetService<Input.IInputService>();
			if (inputService == null)
			{
				return;
			}
			const ushort mouseDevice = 2;
			UnityEngine.Vector2 position = inputService.MousePosition;
			var message = new Message(InputMessage.CursorMoved, new UIntParameter64 { UInt16_0 = (ushort)(short)position.x, UInt16_1 = (ushort)(short)position.y, UInt16_3 = mouseDevice });
			this.PostMessage(ref message);
			UnityEngine.Vector2 wheel = inputService.MouseWheel;
			if (wheel != UnityEngine.Vector2.zero)
			{
				message = new Message(InputMessage.MouseWheel, new UIntParameter64 { UInt16_0 = (ushort)(short)(wheel.x * 1000f), UInt16_1 = (ushort)(short)(wheel.y * 1000f), UInt16_3 = mouseDevice });
				this.PostMessage(ref message);
			}
			foreach (Input.MouseButton button in new[] { Input.MouseButton.Left, Input.MouseButton.Right, Input.MouseButton.Middle })
			{
				foreach (bool down in new[] { true, false })
				{
					if (down ? inputService.GetMouseButtonDown(button) : inputService.GetMouseButtonUp(button))
					{
						message = new Message(down ? InputMessage.MouseDown : InputMessage.MouseUp, new UIntParameter64 { UInt16_0 = (ushort)button, UInt16_3 = mouseDevice });
						this.PostMessage(ref message);
					}
				}
			}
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
