/*
 * Empty base type; the wait actions cast Parameters to their own subclass.
 */
namespace Cyrotor.Mercury.Presentation
{
	public class PresentationChoreographyActionParameters
	{
	}
}
