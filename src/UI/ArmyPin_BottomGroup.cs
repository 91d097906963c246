/*
 * Specialises the generic military force pin bottom group for army pins, with ArmyInfo as the data
 * type and the army pin's bottom pustule as the item type.
 */
using Cyrotor.Mercury.Interop; 
using UnityEngine;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.Mercury.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Renderers;
namespace Cyrotor.Mercury.UI
{
    public class ArmyPin_BottomGroup : MilitaryForcePin_BottomGroup<ArmyInfo,ArmyPin.ArmyPinBottomPustule>
    {
      
    }
}
