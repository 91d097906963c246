/*
 * Obsolete alteration with an empty StartEvent; because the controller stops searching once a
 * local alteration is found, an event routed here is swallowed without any effect.
 */
using UnityEngine;

namespace Cyrotor.Mercury.Animation
{
    [System.Obsolete]
    public class AlterationActivateGameObject : Alteration
    {
        public override void StartEvent(MecanimEvent.ExecutionMode executionMode, AlterationController controller, MecanimEventInterpreter interpreter, MecanimEvent mecanimEvent, ref MecanimEventData.MecanimEventAndTimingInfo mecanimEventAndTimingInfo)
        {
        }
    }
}
