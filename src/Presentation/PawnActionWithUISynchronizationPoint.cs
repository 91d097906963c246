namespace Cyrotor.Mercury.Presentation
{
    /// <summary>
    /// Delegate action used to wait for particular point of a pawn action.
    /// Usually refering to the synchronization point with the UI (combat effects and damages)
    /// </summary>
    public abstract class PawnActionWithUISynchronizationPoint : PawnAction
    {
        /// <summary>
        /// Synchronization point with the UI (combat effects and damages).
        /// </summary>
        public System.Action<PawnActionWithUISynchronizationPoint> UISynchronizationPointReached;
    }
}
