// Stand-in for the graphics layer's asset that maps names to asset identifiers.
using System.Collections.Generic;

namespace Cyrotor.Graphics.Tools
{
	public class NameToGuidPairTable : UnityEngine.ScriptableObject
	{
		public KeyValuePair<string, Cyrotor.Framework.Guid>[] Pairs;
	}
}
