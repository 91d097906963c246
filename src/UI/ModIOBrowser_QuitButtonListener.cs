/*
 * Turns a button click into the CloseBrowserRequested event, so whoever listens can close the
 * browser.
 */
using System;

using UnityEngine;

using Cyrotor;

namespace Cyrotor.Mercury.UI
{
	using Game;

	public class ModIOBrowser_QuitButtonListener : MonoBehaviour
	{
		#region Events
		public event Action CloseBrowserRequested;
		#endregion

		#region Monobehaviour Messages
		public void OnClick()
		{
			CloseBrowserRequested?.Invoke();
		}
		#endregion
	}
}
