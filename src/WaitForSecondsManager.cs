/*
 * Manager whose service binding completes only after an optional delay. It binds the base services
 * first, then waits the configured seconds if they are positive.
 */
using System.Collections;
using Cyrotor.Framework;
using UnityEngine;

namespace Cyrotor.Mercury
{
	public class WaitForSecondsManager : Manager, IService
	{
		[SerializeField]
		private float seconds;

		protected override IEnumerator DoBindServices()
		{
			yield return base.DoBindServices();
			if (seconds > 0f)
			{
				yield return Coroutine.DoWaitForSeconds(seconds);
			}
		}
	}
}
