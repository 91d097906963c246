/*
 * An empty manager class that implements IService and declares no members of its own.
 */
using Cyrotor.Extensions;
using Cyrotor.Framework;
using Cyrotor.Framework.Session;

namespace Cyrotor.Mercury.Stadia
{
    internal class StadiaSettingsManager : Manager, IService
    {
    }
}
