/*
 * Describes a resource the player needs access to. It keeps the definition, the UI mapper looked
 * up by the definition's name and the number of accesses required, and reads the local empire's
 * current access count on demand.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI.Wrappers
{
	using static Cyrotor.Mercury.UI.Utils;
	public class ResourceAccess : Resource
	{
		public override ResourceDefinition ResourceDefinition
		{
			get
			{
				// Every branch returns the same stored definition; the type tests only pick which
				// cast is applied, not which value is returned.
				if (this.IsLuxury)
				{
					return (LuxuryResourceDefinition)this.resourceDefinition;
				}
				if (this.IsStrategic)
				{
					return (StrategicResourceDefinition)this.resourceDefinition;
				}
				return this.resourceDefinition;
			}
		}

		public bool ShowNumberOfAccess
		{
			get
			{
				return this.showNumberOfAccess;
			}
		}

		public string FormattedNeededAccesses
		{
			get
			{
				return FormatUtils.FormatAmount(this.neededAccesses, false, Rounding.None, false, 0, false);
			}
		}

		public ResourceType ResourceType
		{
			get
			{
				return this.resourceDefinition.ResourceType;
			}
		}

		public bool IsLuxury
		{
			get
			{
				return this.resourceDefinition is LuxuryResourceDefinition;
			}
		}

		public bool IsStrategic
		{
			get
			{
				return this.resourceDefinition is StrategicResourceDefinition;
			}
		}

		public FixedPoint AccessCountForLocalEmpire
		{
			get
			{
				// Indexes the current empire's resource info by the integer value of ResourceType,
				// so the count is read fresh on each call.
				return GameUtils.GetCurrentEmpireInfo().ResourceInfo[(int)this.ResourceType].AccessCount;
			}
		}

		public ResourceAccess(ResourceDefinition resourceDefinition, bool showNumberOfAccess = true) : base()
		{
			this.resourceDefinition = resourceDefinition;
			// A null resourceDefinition throws here, because its Name is read.
			this.uiMapper = DataUtils.GetUIMapper(resourceDefinition.Name);
			this.showNumberOfAccess = showNumberOfAccess;
		}


		/// <summary>
		/// The other constructor leaves neededAccesses at zero, so FormattedNeededAccesses then
		/// formats zero.
		/// </summary>
		public ResourceAccess(ResourceDefinition resourceDefinition, FixedPoint neededAccesses, bool showNumberOfAccess = true) : base()
		{
			this.resourceDefinition = resourceDefinition;
			this.uiMapper = DataUtils.GetUIMapper(resourceDefinition.Name);
			this.showNumberOfAccess = showNumberOfAccess;
			this.neededAccesses = neededAccesses;
		}


		public string FormattedAccessCountForLocalEmpire()
		{
			FixedPoint accessCountForLocalEmpire = this.AccessCountForLocalEmpire;
			return FormatUtils.FormatAmount(accessCountForLocalEmpire, true, Rounding.None, false, 0, false);
		}

		private bool showNumberOfAccess;

		private FixedPoint neededAccesses = FixedPoint.Zero;
	}
}
