// Stand-in for the game's interop type EntityNameInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EntityNameInfo
	{
		public Cyrotor.StaticString DefinitionName;

		public string UserDefinedName;

		public override string ToString()
		{
			return string.IsNullOrEmpty(this.UserDefinedName) ? (StaticString.IsNullOrEmpty(this.DefinitionName) ? string.Empty : this.DefinitionName.ToString()) : this.UserDefinedName;
		}
	}
}
