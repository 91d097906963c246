/*
 * Names a custom map and the number of empires it starts with.
 */
namespace Cyrotor.Mercury.Runtime
{
    public class RuntimeStateCustomMapParameter : RuntimeStateParameter
    {
        public readonly string MapName;
        public readonly int EmpireCount;

        public RuntimeStateCustomMapParameter(string mapName, int empireCount)
        {
            this.MapName = mapName;
            this.EmpireCount = empireCount;
        }

        /// <summary>
        /// Gives e.g. "RuntimeStateCustomMapParameter('Islands')"; the empire count is not
        /// included.
        /// </summary>
        public override string ToString()
        {
            return this.GetType().Name + "('" + MapName + "')";
        }
    }
}
