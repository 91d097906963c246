/*
 * Passes a session class as a System.Type to the next runtime state; the type is stored as given.
 */
using System;

using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;

namespace Cyrotor.Mercury.Runtime {
    public class RuntimeStateSessionTypeParameter : RuntimeStateParameter {
        private readonly Type typeOfSession;

        public RuntimeStateSessionTypeParameter(Type typeOfSession) {
            this.typeOfSession = typeOfSession;
        }

        public Type TypeOfSession {
            get {
                return this.typeOfSession;
            }
        }
    }
}
