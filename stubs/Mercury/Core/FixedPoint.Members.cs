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

		public object Format(int arg0)
		{
			return default(object);
		}

		public string Format(int arg0, bool arg1)
		{
			return default(string);
		}

		public string Format(int arg0, bool arg1, bool arg2)
		{
			return default(string);
		}

		public object FormatAmount(bool arg0, object arg1, bool arg2, int arg3, bool arg4)
		{
			return default(object);
		}

		public float ToFloat()
		{
			return default(float);
		}
	}
}
