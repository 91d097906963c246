// Stand-in for the inspector plug-in's attribute that marks a member for its serializer.
namespace Sirenix.Serialization
{
	[System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public sealed class OdinSerializeAttribute : System.Attribute
	{
	}
}
