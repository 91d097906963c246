/*
 * Ties a tutorial text anchor to an army pin. When text attaches to an anchor with the matching
 * stamp key, the pin's army is frozen through a posted order, provided it is valid, not of a major
 * empire and not locked, and its GUID is kept. On detach, the kept army is unfrozen and the GUID
 * is reset.
 */
using static Cyrotor.Diagnostics;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// UI to gameplay bindings for tutorials
    /// </summary>
    public class ArmyPinTutorialAnchorHandler : MonoBehaviour, ITutorialAnchor
    {
        [SerializeField] private ArmyPin armyPin;
        
        /// <summary>
        /// Stamp key of the anchor this handler reacts to; attaches to other anchors return at
        /// once.
        /// </summary>
        private readonly int armyPinStampGuid = 440309245;

        /// <summary>
        /// GUID of the army currently frozen; Zero means none is frozen, and while one is set,
        /// further attaches are ignored.
        /// </summary>
        private SimulationEntityGUID anchoredPinArmyGUID = SimulationEntityGUID.Zero;

        public void OnTextAttached(UIComponent anchor)
        {
            if (anchor.Stamp.KeyGuid != armyPinStampGuid)
            {
                return;
            }
            if(anchoredPinArmyGUID != SimulationEntityGUID.Zero)
            {
                return;
            }
            if(armyPin == null)
            {
                Diagnostics.LogError($"ArmyPinTutorialAnchorHandler: ArmyPin component not referenced on GameObject {this.gameObject.name}");
                return;
            }
            var armyInfoIndex = this.armyPin.ArmyInfoIndex;
            if (armyInfoIndex < 0)
            {
                return;
            }
            ref ArmyInfo armyInfo = ref Snapshots.GameSnapshot.PresentationData.ArmyInfo.Data[armyInfoIndex];
            // Armies whose empire index is below the number of major empires are skipped, so only
            // the remaining empires' armies are frozen.
            if (armyInfo.EmpireIndex < Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires)
            {
                return;
            }
            if(armyInfo.IsLockedByBattle || armyInfo.IsLocked) 
            { 
                return; 
            }
            var guid = (SimulationEntityGUID) armyInfo.SimulationEntityGUID;
            SandboxManager.PostOrder(new OrderTutorialMinorArmyFreeze(guid, true));
            anchoredPinArmyGUID = guid;
        }

        /// <summary>
        /// Unfreezes the kept army without checking which anchor detached.
        /// </summary>
        public void OnTextDetached(UIComponent anchor)
        {
            if(anchoredPinArmyGUID == SimulationEntityGUID.Zero)
            {
                return;
            }
            SandboxManager.PostOrder(new OrderTutorialMinorArmyFreeze(anchoredPinArmyGUID, false));
            anchoredPinArmyGUID = SimulationEntityGUID.Zero;
        }
    }
}
