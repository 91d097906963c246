// Stand-in for the graphics layer's inspector attribute that groups fields under a heading.
namespace Cyrotor.Graphics.Extensions
{
	[System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property, AllowMultiple = true)]
	public class InspectorCategory : System.Attribute
	{
		public enum InspectorCategoryStylesEnum
		{
			CategoryStyle = 0,
			SubCategoryStyle = 1,
		}

		public InspectorCategory(string name, InspectorCategoryStylesEnum style = InspectorCategoryStylesEnum.CategoryStyle)
		{
			this.Name = name;
			this.Style = style;
		}

		public string Name { get; private set; }

		public InspectorCategoryStylesEnum Style { get; private set; }
	}
}
