// Stand-in for the engine's UI Button.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	/// <summary>
	/// Derives straight from MonoBehaviour here; Unity's Button derives from Selectable.
	/// </summary>
	public class Button : MonoBehaviour
	{
		public bool interactable { get; set; } = true;

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}
	}
}
