// Stand-in for the game's interop type EditorOrderRemoveAnimalGroup.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderRemoveAnimalGroup : EditorOrder
	{
		public int AnimalGroupIndex;
	}
}
