// Stand-in for the game's FixedPoint: members called by the client.
using System;
using System.Collections.Generic;

namespace Cyrotor
{
	public partial struct FixedPoint
	{
		public string Format()
		{
			return default(string);
		}

		public bool Format(bool arg0)
		{
			return default(bool);
		}

		public string Format(int arg0, bool arg1, bool arg2)
		{
			return default(string);
		}

		public string FormatAmount()
		{
			return default(string);
		}

		public float ToFloat()
		{
			return default(float);
		}
	}
}
