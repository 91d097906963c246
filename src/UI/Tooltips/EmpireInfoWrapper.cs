/*
 * Keeps the EmpireInfo passed in by reference and returns it from the IEmpireInfoProvider
 * property.
 */
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class EmpireInfoWrapper : IEmpireInfoProvider
	{
		public EmpireInfoWrapper(ref EmpireInfo empireInfo)
		{
			this.empireInfo = empireInfo;
		}

		public EmpireInfo EmpireInfo
		{
			get
			{
				return this.empireInfo;
			}
		}

		private EmpireInfo empireInfo;
	}
}
