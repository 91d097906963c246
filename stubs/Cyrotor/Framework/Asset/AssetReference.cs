// Stand-in for the framework's serialized reference to an asset by identifier.
using System;

namespace Cyrotor.Framework.Asset
{
	[Serializable]
	public struct AssetReference<T> where T : class
	{
		public Guid Guid;

		public T Value
		{
			get
			{
				return this.Guid.IsNull ? null : AssetDatabase.TryLoadAsset<T>(this.Guid);
			}
		}
	}
}
