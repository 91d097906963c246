/*
 * Adds nothing to AbstractPersonaAttributesGroup; it only gives this menu its own type.
 */
namespace Cyrotor.Mercury.UI
{
	public class PersonaCollectionMenu_PersonaAttributesGroup : AbstractPersonaAttributesGroup
	{
	}
}
