/*
 * Holds one pawn pair's attack path with its trajectory kind and side direction. ClearTrajectory
 * resets it to an empty straight path with no side, ready to be rebuilt.
 */
using static Cyrotor.Diagnostics;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Steamworks;
using Cyrotor.UI.Text;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public struct AttackTrajectoryInfo
    {
        public PawnPair Pair;
        public List<Vector3> AttackPath;
        public ChoreographyAttackTrajectory Type;
        public DirectionFlag SideDirection;

        public void ClearTrajectory()
        {
            // A new list is assigned rather than clearing the old one, so any other holder of the
            // previous list keeps its points.
            this.AttackPath = new List<Vector3>();
            this.SideDirection = DirectionFlag.None;
            this.Type = ChoreographyAttackTrajectory.Straight;
        }
    }
}
