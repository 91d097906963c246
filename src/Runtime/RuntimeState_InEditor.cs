/*
 * Runtime state with no behavior beyond what RuntimeState provides.
 */
namespace Cyrotor.Mercury.Runtime {
    internal class RuntimeState_InEditor : RuntimeState {

    }
}
