using Cyrotor.UI;
using Cyrotor.UI.Input;
using Cyrotor.UI.Interactables;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Cyrotor.Mercury.UI.Windows
{
	/// <summary>
	/// BaseClass for MouseCatcher which catch UI hits
	/// </summary>
	public class WindowMouseCatcher : UIMouseCatcher
	{
		#region Private methods

		/// <see cref="UIBehaviour.InstantiateResponder" />
		protected override IUIResponder InstantiateResponder()
		{
			return new WindowMouseCatcherResponder(this);
		}

		#endregion
	}

	/// <summary>
	/// Focused responder to add windows behaviour
	/// </summary>
	public class WindowMouseCatcherResponder : UIMouseCatcherResponder
	{
		#region Constructors

		/// <summary>
		/// Creates a new instance of the WindowMouseCatcherResponder class.
		/// </summary>
		/// <param name="windowMouseCatcher">The responder wrapper.</param>
		public WindowMouseCatcherResponder(WindowMouseCatcher windowMouseCatcher) : base(windowMouseCatcher)
		{
		}

		#endregion

		#region IUIResponder implementation

		/// <see cref="ExtendedResponder.TryCatchEvent(ref InputEvent)" />
		public override bool TryCatchEvent(ref InputEvent inputEvent)
		{
			// An event already caught by another responder is passed over and reported as not
			// caught.
			if (inputEvent.Catched)
			{
				return false;
			}

			// override UIWindow.WindowFocusResponder
			if (Framework.Services.GetService<IWindowsService>().CatchInputEvent(ref inputEvent))
			{
				inputEvent.Catched = true;
			}

			return base.TryCatchEvent(ref inputEvent);
		}

		#endregion
	}
}
