// Stand-in for the framework's input manager: reads the engine's input.
using System.Collections;
using UnityEngine;

namespace Cyrotor.Framework.Input
{
	public class InputManager : Manager, IInputService
	{
		public Vector2 MousePosition
		{
			get
			{
				Vector3 position = UnityEngine.Input.mousePosition;
				return new Vector2(position.x, position.y);
			}
		}

		public Vector2 MouseWheel
		{
			get
			{
				return UnityEngine.Input.mouseScrollDelta;
			}
		}

		public bool GetKey(KeyCode keyCode)
		{
			return UnityEngine.Input.GetKey(keyCode);
		}

		public bool GetKeyDown(KeyCode keyCode)
		{
			return UnityEngine.Input.GetKeyDown(keyCode);
		}

		public bool GetKeyUp(KeyCode keyCode)
		{
			return UnityEngine.Input.GetKeyUp(keyCode);
		}

		public bool GetMouseButton(MouseButton button)
		{
			return button >= 0 && UnityEngine.Input.GetMouseButton((int)button);
		}

		public bool GetMouseButtonDown(MouseButton button)
		{
			return button >= 0 && UnityEngine.Input.GetMouseButtonDown((int)button);
		}

		public bool GetMouseButtonUp(MouseButton button)
		{
			return button >= 0 && UnityEngine.Input.GetMouseButtonUp((int)button);
		}

		protected override IEnumerator DoBindServices()
		{
			Services.AddService<IInputService>(this);
			yield return base.DoBindServices();
		}
	}
}
