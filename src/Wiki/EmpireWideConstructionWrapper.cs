/*
 * Adds an IsEmpireWide entry after the extension district entries.
 */
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.Wiki
{
    public class EmpireWideConstructionWrapper<T> : ExtensionDistrictWrapper<T> where T : EmpireWideConstructionDefinition
    {
        public override void SetContract(T element)
        {
            base.SetContract(element);
            Characteristics.Add("IsEmpireWide", true.ToString());
        }
    }
}
