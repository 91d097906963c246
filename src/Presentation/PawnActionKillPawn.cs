/*
 * Instant pawn action that kills its pawn through the choreography controller, optionally kills
 * extra pawns around the same spot, and ends within the same start call. Missing parameters, or
 * parameters of the wrong type, end it without killing anything. The parameters class next to it
 * carries the killer, options for forcing the kill animation, and the settings for nearby extras.
 */
namespace Cyrotor.Mercury.Presentation
{
    public class PawnActionKillPawn : PawnAction
    {
        public override void StartPawnAction()
        {
            base.StartPawnAction();
            if (Parameters == null)
            {
                OnPawnActionEnd();
                return;
            }
            PawnActionKillPawnParameters pawnActionKillPawnParameters = Parameters as PawnActionKillPawnParameters;
            if (pawnActionKillPawnParameters == null)
            {
                OnPawnActionEnd();
                return;
            }
            PresentationPawn killer = pawnActionKillPawnParameters.Killer;
            bool forceKillAnim = pawnActionKillPawnParameters.ForceKillAnim;
            int forceKillChoice = pawnActionKillPawnParameters.ForceKillChoice;
            // The position is read before KillPawn, so the search for nearby extras uses the spot
            // where the pawn stood when it was killed.
            var pos = pawn.Transform.position;
            PresentationChoreographyController.KillPawn(pawn, killer, forceKillAnim, forceKillChoice);
            if (pawnActionKillPawnParameters.KillExtraNearby)
            {
                // AttackerBattleUnit is read through the Parent unit action, so a kill that
                // includes nearby extras needs its action to have a parent.
                PresentationChoreographyController.KillExtraPawnsNearby(pos, killer, AttackerBattleUnit.FightData, pawnActionKillPawnParameters.KillExtraIgnoreDistance, pawnActionKillPawnParameters.KillExtraMaxCount);
            }
            OnPawnActionEnd();
        }

        protected override void OnTimedOut()
        {
            battle.OnTimeOut();
            if (!EndActionOnFailSafeLifeTime)
            {
                Diagnostics.LogError("PawnAction(" + ShortPawnActionName + ") has timed out!");
            }
        }
    }
    public class PawnActionKillPawnParameters : PresentationChoreographyActionParameters
    {
        public PresentationPawn Killer;

        public bool ForceKillAnim;

        public bool KillExtraNearby;

        public bool KillExtraIgnoreDistance;

        public int KillExtraMaxCount;

        /// <summary>
        /// Defaults to -1 in both constructors when no value is given.
        /// </summary>
        public int ForceKillChoice;

        /// <summary>
        /// This shorter constructor leaves KillExtraIgnoreDistance false and KillExtraMaxCount at
        /// 0.
        /// </summary>
        public PawnActionKillPawnParameters(PresentationPawn killer, bool forceKillAnim, bool killExtraNearby, int forceKillChoice = -1)
        {
            Killer = killer;
            ForceKillAnim = forceKillAnim;
            KillExtraNearby = killExtraNearby;
            ForceKillChoice = forceKillChoice;
        }

        public PawnActionKillPawnParameters(PresentationPawn killer, bool forceKillAnim, bool killExtraNearby, bool killExtraIgnoreDistance, int killExtraMaxCount, int forceKillChoice = -1)
        {
            Killer = killer;
            ForceKillAnim = forceKillAnim;
            KillExtraNearby = killExtraNearby;
            KillExtraIgnoreDistance = killExtraIgnoreDistance;
            KillExtraMaxCount = killExtraMaxCount;
            ForceKillChoice = forceKillChoice;
        }
    }
}
