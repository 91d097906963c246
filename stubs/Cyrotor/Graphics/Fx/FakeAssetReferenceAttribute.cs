// Stand-in for the graphics layer's inspector attribute that shows an asset identifier as a reference of the given type.
namespace Cyrotor.Graphics.Fx
{
	[System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property, AllowMultiple = false)]
	public class FakeAssetReferenceAttribute : System.Attribute
	{
		public FakeAssetReferenceAttribute(System.Type assetType)
		{
			this.AssetType = assetType;
		}

		public System.Type AssetType { get; private set; }
	}
}
