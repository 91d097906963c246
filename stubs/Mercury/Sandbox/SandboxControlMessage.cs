// Stand-in for the game's simulation type SandboxControlMessage.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Sandbox
{
	public partial class SandboxControlMessage : LocalMessage
	{
		public SandboxInstruction Instruction;

		public SandboxControlMessage()
		{
		}

		public SandboxControlMessage(SandboxInstruction instruction)
		{
			this.Instruction = instruction;
		}
	}
}
