/*
 * Makes the framework action mapper available as a Mercury input type, adding no members.
 */
using Cyrotor.Framework.Input;

namespace Cyrotor.Mercury.Input
{
	public class ActionMapper : Cyrotor.Framework.Input.ActionMapper
	{
	}
}
