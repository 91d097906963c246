/*
 * Subclasses the framework session manager without changing its behaviour: Awake only calls the
 * base Awake, so all setup comes from Cyrotor.Framework.Session.SessionManager.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.IO;
using Cyrotor.Mercury.AI;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;

namespace Cyrotor.Mercury.Session
{
	public class SessionManager : Cyrotor.Framework.Session.SessionManager
	{
		protected override void Awake()
		{
			base.Awake();
		}
	}
}
