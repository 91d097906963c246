/*
 * Completes every technology for the living major empires, or only for the one picked by
 * EmpireIndex. It posts one editor order per empire and yields on each order before going on.
 */
namespace Cyrotor.Mercury.Automation
{
	using System.Collections;
	using Cyrotor;
	using Cyrotor.Mercury.Interop;
	using UnityEngine;

	[CreateAssetMenu(fileName = "AutomationAssetUnlockAllTechnologies", menuName = "Mercury/Production/AutomationTest/AutomationAssetUnlockAllTechnologies")]
	public class AutomationAssetUnlockAllTechnologies : AutomationAssetTest
	{
		/// <summary>
		/// A negative value means every major empire; otherwise only this index is used.
		/// </summary>
		public int EmpireIndex = -1;
		public int EraIndex = -1;

		#region AutomationAssetTest implementation
		public override IEnumerator DoTest()
		{
			GameSnapshot.Data gameSnapshotPresentationData = Snapshots.GameSnapshot.PresentationData;
			// Goes from the highest empire index down to 0 and skips dead empires.
			for (int index = gameSnapshotPresentationData.NumberOfMajorEmpires - 1; index >= 0; index--)
			{
				if (this.EmpireIndex < 0 || index == this.EmpireIndex)
				{
					if (gameSnapshotPresentationData.EmpireInfo[index].IsAlive)
					{
						EditorOrderCompleteAllTechnology orderCompleteAllTech = new EditorOrderCompleteAllTechnology
						{
							EmpireIndex = index,
							EraIndex = this.EraIndex,
						};
						yield return this.DoPostAndWaitOrder(orderCompleteAllTech);
					}
				}
			}
			yield break;
		}
		#endregion
	}
}
