/*
 * Abstract base, without members, for the runtime state parameter classes.
 */
using Cyrotor.Mercury.Game;

namespace Cyrotor.Mercury.Runtime {
    public abstract class RuntimeStateParameter {
    }
}
