/*
 * Holds the two compute shader materials, one per pathfinding pass, each built from a kernel name
 * and three integer arguments.
 */
namespace Cyrotor.Mercury.Presentation {
    using Cyrotor.Graphics;
    using UnityEngine;

    public class PathfindRenderingTechnicalSettings : ScriptableObject
    {
        public ComputeShaderMaterial PathfindChipTypePathPass =
            new ComputeShaderMaterial("CSPathfindChipTypePathPass", 4, 4, 1);

        public ComputeShaderMaterial PathfindChipTypeChipAndIconPass =
            new ComputeShaderMaterial("CSPathfindChipTypeChipAndIconPass", 4, 1, 1);
    }
}
