/*
 * Represents an immediate resource amount, whether the empire can afford it, and a UI mapper
 * chosen from the resource type.
 */
using System;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI.Wrappers
{
	using static Cyrotor.Mercury.UI.Utils;
	public class ResourceInstant : Resource
	{
		public FixedPoint Amount
		{
			get
			{
				return this.amount;
			}
		}

		public string FormatedAmount
		{
			get
			{
				return FormatUtils.FormatAmount(this.Amount, true, Rounding.None, false, 0, false);
			}
		}

		public bool CanEmpireAfford
		{
			get
			{
				return this.canEmpireAfford;
			}
		}

		public ResourceInstant(ResourceInstant.Type instantCostResourceType, FixedPoint amount, bool canEmpireAfford = true)
		{
			this.Bind(instantCostResourceType, amount, canEmpireAfford);
		}


		/// <summary>
		/// Unbind leaves a zero amount, a cannot-afford state and no UI mapper.
		/// </summary>
		public ResourceInstant()
		{
			this.Unbind();
		}


		public void Bind(ResourceInstant.Type instantCostResourceType, FixedPoint amount, bool canEmpireAfford)
		{
			this.amount = amount;
			this.canEmpireAfford = canEmpireAfford;
			// The mapper name comes from the static table built below, where Type.None maps to
			// StaticString.Empty.
			this.uiMapper = DataUtils.GetUIMapper(ResourceInstant.uiMapperNameByType[(int)instantCostResourceType]);
		}


		public void Unbind()
		{
			this.amount = FixedPoint.Zero;
			this.canEmpireAfford = false;
			this.uiMapper = null;
		}

        public enum Type
		{
			None,

			Food,

			Industry,

			Science,

			Money,

			Population,

			Fame,

			Knowledge,

			Military,
            
			PublicOrder,

			Influence

		}

		/// <summary>
		/// Builds the name table once by adding a "Resource" prefix to each enum name; for example,
		/// Science at index 3 becomes "ResourceScience". Casting i to Type assumes the values run
		/// 0, 1, 2 and so on, without gaps, in declaration order.
		/// </summary>
		static ResourceInstant()
		{
			string[] names = Enum.GetNames(typeof(ResourceInstant.Type));
			ResourceInstant.uiMapperNameByType = new StaticString[names.Length];
			for (int i = 0; i < ResourceInstant.uiMapperNameByType.Length; i++)
			{
				ResourceInstant.Type type = (ResourceInstant.Type)i;
				ResourceInstant.uiMapperNameByType[i] = StaticString.Empty;
				if (type != ResourceInstant.Type.None)
				{
					ResourceInstant.uiMapperNameByType[i] = new StaticString("Resource" + names[i]);
				}
			}
		}

		private  static StaticString[] uiMapperNameByType;

		private FixedPoint amount = FixedPoint.Zero;

		private bool canEmpireAfford;
	}
}
