/*
 * Records where an attacker–defender pair sits relative to a curve: the nearest point, the squared
 * distance to it, the progress along the curve and a side value. Excluded lets later passes drop
 * an entry without removing it.
 */
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public struct CurvePawnInfos
    {
        public PresentationPawn Attacker;
        public PresentationPawn Defender;

        public Vector3 PointOnCurve;
        public float SquareDistanceToCurve;

        public float ProgressOnCurve;
        public int Side;

        public bool Excluded;

        /// <summary>
        /// The squared distance is stored as given and is not recomputed here. Excluded always
        /// starts false, so only later code can set it.
        /// </summary>
        public CurvePawnInfos(PresentationPawn attacker, PresentationPawn defender, Vector3 point, float squareSquareDistanceToCurve, float progress, int side)
        {
            this.Attacker = attacker;
            this.Defender = defender;
            this.PointOnCurve = point;
            this.SquareDistanceToCurve = squareSquareDistanceToCurve;
            this.ProgressOnCurve = progress;
            this.Side = side;
            this.Excluded = false;
        }
    }
}
