// Stand-in for the framework's input device that posts interaction messages.
using UnityEngine;

namespace Cyrotor.Framework.Interactions
{
	public abstract class InteractionDevice : Behaviour
	{
		[SerializeField]
		private string deviceName;

		[SerializeField]
		private int devicePriority;

		public string DeviceName
		{
			get
			{
				return string.IsNullOrEmpty(this.deviceName) ? this.GetType().Name : this.deviceName;
			}
		}

		public int DevicePriority
		{
			get
			{
				return this.devicePriority;
			}
		}

		public bool IsActive { get; private set; }

		public void Mount(string name, int priority)
		{
			this.deviceName = name;
			this.devicePriority = priority;
			this.IsActive = true;
		}

		public void Unmount()
		{
			this.IsActive = false;
		}

		protected abstract InteractionResponse OnMessage(ref Message message);

		protected void SendMessages(Message[] buffer, int index, int count)
		{
			IInteractionService service = Services.GetService<IInteractionService>();
			for (int position = index; position < index + count && position < buffer.Length; position++)
			{
				if (this.OnMessage(ref buffer[position]) == InteractionResponse.FullyHandled)
				{
					continue;
				}
				service?.PostMessage(ref buffer[position]);
			}
		}
	}
}
