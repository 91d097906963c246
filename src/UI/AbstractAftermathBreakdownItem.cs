/*
 * Abstract UI component that reports whether it is bound to a given name, and can be unbound.
 */
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public abstract class AbstractAftermathBreakdownItem : UIComponent
	{
		public abstract bool IsBoundTo(StaticString name);

		public abstract void Unbind();
	}
}
