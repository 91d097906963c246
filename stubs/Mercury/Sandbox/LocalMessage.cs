// Stand-in for the game's simulation type LocalMessage.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Sandbox
{
	public partial class LocalMessage : Cyrotor.Framework.Networking.Message
	{
	}
}
