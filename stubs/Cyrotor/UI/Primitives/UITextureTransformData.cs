// Stand-in for the maker's texture transform data of a UI primitive.
namespace Cyrotor.UI
{
	public struct UITextureTransformData
	{
		public AffineTransform2d Transform;

		public UITextureTransformData(AffineTransform2d transform)
		{
			this.Transform = transform;
		}

		public static explicit operator UITextureTransformData(AffineTransform2d transform)
		{
			return new UITextureTransformData(transform);
		}

		public static implicit operator AffineTransform2d(UITextureTransformData data)
		{
			return data.Transform;
		}
	}
}
