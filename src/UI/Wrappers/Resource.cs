/*
 * Abstract base for resource display wrappers. It holds a UI mapper and a resource definition that
 * subclasses fill in, plus three shared names for unknown resources.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI.Wrappers
{
	public abstract class Resource
	{
		public UIMapper UIMapper
		{
			get
			{
				return this.uiMapper;
			}
		}


		/// <summary>
		/// Virtual so that subclasses can choose how the stored definition is returned.
		/// </summary>
		public virtual ResourceDefinition ResourceDefinition
		{
			get
			{
				return this.resourceDefinition;
			}
		}

		protected UIMapper uiMapper;

		protected ResourceDefinition resourceDefinition;

		public static readonly StaticString ResourceUnknown = new StaticString("ResourceUnknown");

		public static readonly StaticString ResourceStrategicUnknown = new StaticString("ResourceStrategicUnknown");

		public static readonly StaticString ResourceLuxuryUnknown = new StaticString("ResourceLuxuryUnknown");
	}
}
