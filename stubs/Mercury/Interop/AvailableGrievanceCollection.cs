// Stand-in for the game's interop type AvailableGrievanceCollection.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct AvailableGrievanceCollection
	{
		public int Count;

		public int[] GrievanceIndexes;

		public int this[int index]
		{
			get
			{
				return this.GrievanceIndexes[index];
			}
		}
	}
}
