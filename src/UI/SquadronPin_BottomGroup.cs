/*
 * Gives squadron pins a concrete bottom group type over SquadronInfo.
 */
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.UI
{
    using PinBottomPustules = SquadronPin.SquadronPinBottomPustule;

    public class SquadronPin_BottomGroup: MilitaryForcePin_BottomGroup<SquadronInfo, PinBottomPustules>
    {
    }
}
