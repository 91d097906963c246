/*
 * Implements ITutorialSerialization over Application.Registry, building each registry path by
 * appending the key to the Registers.LocalTutorialData prefix. Both methods share one
 * StringBuilder and clear it before each use.
 */
using System.Collections;
using System.Text;
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Tutorial
{
    public class TutorialRegistry : Manager, ITutorialSerialization, IService
    {
        private StringBuilder stringBuilder = new StringBuilder(200);

        public void WriteData(ref string key, ref string value)
        {
            this.stringBuilder.Clear();
            this.stringBuilder.Append(Registers.LocalTutorialData);
            this.stringBuilder.Append(key);
            var localDataPath = this.stringBuilder.ToString();
            Application.Registry.SetValue(localDataPath, value);
        }

        public bool TryLoadData(ref string key, out string value)
        {
            this.stringBuilder.Clear();
            this.stringBuilder.Append(Registers.LocalTutorialData);
            this.stringBuilder.Append(key);
            var localDataPath = this.stringBuilder.ToString();
            // Returns the registry's result as is; the out value comes from TryGetValue.
            return Application.Registry.TryGetValue(localDataPath, out value);
        }


        protected override IEnumerator DoBindServices()
        {
            // Registers as ITutorialSerialization before the base binding, which is the service
            // TutorialManager waits for in DoStart.
            Services.AddService<ITutorialSerialization>((ITutorialSerialization)this);
            yield return base.DoBindServices();
        }
    }
}
