/*
 * Exposes a static Visible flag for the last constructed splash screen. Reading it is true while
 * that instance exists and is not destroyed, and setting it toggles its GameObject.
 */
using Cyrotor.Framework;
using UnityEngine;

namespace Cyrotor.Mercury
{
	public class SplashScreen : Cyrotor.Framework.Behaviour
	{
		private static SplashScreen instance;

		public static bool Visible
		{
			get
			{
				return instance;
			}
			set
			{
				instance.gameObject.SetActive(value);
			}
		}

		private SplashScreen()
		{
			instance = this;
		}
	}
}
