/*
 * Tells the map editor which map to open by GUID and path; the constructor takes the GUID first
 * and the path second.
 */
using Cyrotor;
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Runtime {
    public class RuntimeStateMapEditorParameter : RuntimeStateParameter {
        private string mapPath;
        private Framework.Guid mapGuid;

        public RuntimeStateMapEditorParameter(Framework.Guid guid, string mapPath) {
            this.mapPath = mapPath;
            mapGuid = guid;
        }

        public string MapPath {
            get {
                return mapPath;
            }
        }

        public Framework.Guid MapGuid {
            get {
                return mapGuid;
            }
        }
    }
}
