// Stand-in for the game's interop type ChangeLocalEmpireInstruction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ChangeLocalEmpireInstruction : Cyrotor.Mercury.Sandbox.SandboxInstruction
	{
		public ChangeLocalEmpireInstruction()
		{
		}

		public ChangeLocalEmpireInstruction(int empireIndex)
		{
		}
	}
}
