/*
 * Registers two RPN definitions in the shared database and sets a fresh LocalizationManager as the
 * localization service. It then checks that RpnHelper hands back a %RPN_ key for every name, and
 * that the localisation dump renders each key's formula in infix. Dispose removes the definitions
 * and the GameObject and restores the earlier service, because the registry and the database
 * outlive the test.
 */
using System;
using System.Linq;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Framework.Simulation.Rpn;
using Cyrotor.Mercury.Wiki.Helpers;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Wiki
{
	public class RpnHelperTests : IDisposable
	{
		/// <summary>
		/// This is captured before the test adds its own service, so that Dispose can put it back;
		/// it is null when no service was registered.
		/// </summary>
		private readonly ILocalizationService running = Services.GetService<ILocalizationService>();

		private readonly LocalizationManager localization = new GameObject("Localization").AddComponent<LocalizationManager>();

		public void Dispose()
		{
			Services.RemoveService<ILocalizationService>();
			if (this.running != null)
			{
				Services.AddService(this.running);
			}

			UnityEngine.Object.DestroyImmediate(this.localization.gameObject);
			Databases.GetDatabase<RpnDefinition>(false).Remove(new StaticString("Test_Growth"));
			Databases.GetDatabase<RpnDefinition>(false).Remove(new StaticString("Test_Flat"));
		}

		[Fact]
		public void FormulasAreExportedInInfixUnderTheirKey()
		{
			Services.AddService<ILocalizationService>(this.localization);
			IDatabase<RpnDefinition> rpnDatabase = Databases.GetDatabase<RpnDefinition>(false);
			// Read as a stack: Population and 10 go to Max, then 2 to Add, then 1.5 to Multiply,
			// giving (Max(Population, 10) + 2) * 1.5.
			rpnDatabase.Add(new RpnDefinition
			{
				Name = new StaticString("Test_Growth"),
				RpnOperationStack = new[] { Operation.PushVariable, Operation.PushConstant, Operation.Maximum, Operation.PushConstant, Operation.Add, Operation.PushConstant, Operation.Multiply },
				ConstantStack = new FixedPoint[] { 10, 2, 1.5f },
				VariableNameStack = new[] { "Population" },
			});
			// This definition has no operations and only one constant, so its formula is just 5.
			rpnDatabase.Add(new RpnDefinition { Name = new StaticString("Test_Flat"), ConstantStack = new FixedPoint[] { 5 } });

			Assert.Equal("%RPN_Test_Growth", RpnHelper.GetRpnFromKey(new StaticString("Test_Growth")));
			Assert.Equal("%RPN_Test_Flat", RpnHelper.GetRpnFromKey(new StaticString("Test_Flat")));
			// A key is formed even for a name with no definition, and the empty name maps to NONE;
			// both export as 0.
			Assert.Equal("%RPN_Test_Missing", RpnHelper.GetRpnFromKey(new StaticString("Test_Missing")));
			Assert.Equal("%RPN_NONE", RpnHelper.GetRpnFromKey(StaticString.Empty));

			var exported = UIMappersHelper.DumpLocalisation().ToDictionary(contract => contract.LocalizationKey, contract => contract.Label);
			Assert.Equal("(Max(Population, 10) + 2) * 1.5", exported["%RPN_Test_Growth"]);
			Assert.Equal("5", exported["%RPN_Test_Flat"]);
			Assert.Equal("0", exported["%RPN_Test_Missing"]);
			Assert.Equal("0", exported["%RPN_NONE"]);
		}
	}
}
