// Stand-in for the framework's input service.
using UnityEngine;

namespace Cyrotor.Framework.Input
{
	public interface IInputService : IService
	{
		Vector2 MousePosition { get; }

		Vector2 MouseWheel { get; }

		bool GetKey(KeyCode keyCode);

		bool GetKeyDown(KeyCode keyCode);

		bool GetKeyUp(KeyCode keyCode);

		bool GetMouseButton(MouseButton button);

		bool GetMouseButtonDown(MouseButton button);

		bool GetMouseButtonUp(MouseButton button);
	}
}
