// Stand-in for the game's interop type OrderContinueGameAfterEndGame.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderContinueGameAfterEndGame : Order
	{
	}
}
