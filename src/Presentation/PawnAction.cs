/*
 * Abstract base for per-pawn choreography steps that belong to a unit action. Callers set one up
 * with CreatePawnAction, pass it parameters, then start it and update it each frame until it ends.
 * The base maps the shared choreography lifecycle onto these pawn-level calls. It fires a one-time
 * timeout hook once the action's lifetime passes fifteen seconds, records the longest lifetime
 * seen when an action ends, and formats status lines for the debug GUI and for text dumps.
 */
namespace Cyrotor.Mercury.Presentation
{
    using Cyrotor.Mercury.Data.World;
    using System.Text;
    using UnityEngine;

    public abstract class PawnAction : PresentationChoreographyAction
    {
        protected PresentationPawn pawn;

        public UnitAction Parent;

        public int GroupAction;

        public bool BlocksParent;

        public int LastFrameUpdated;


        private string shortPawnActionName;

        /// <summary>
        /// Indexed by the integer value of ActionStatus, so it covers status values 0 to 3.
        /// </summary>
        private static readonly string[] DebugColors = new string[4] { "#ffffff", "#00ffff", "#00ff00", "#ee0000" };

        private const string NameFormat = "{0} of {1}";

        protected string ShortPawnActionName
        {
            get
            {
                if (shortPawnActionName == null)
                {
                    // Cached on first use. The length of the namespace-plus-PawnAction prefix is
                    // cut from the full type name, so PawnActionLookAt in this namespace yields
                    // LookAt.
                    shortPawnActionName = base.GetType().FullName.Substring("Cyrotor.Mercury.Presentation.PawnAction".Length);
                }
                return shortPawnActionName;
            }
        }

        public void OnDraw(bool displayEnded, string prefix)
        {
            if (!displayEnded && base.ActionStatus == ActionStatus.Ended)
            {
                return;
            }
            GUILayout.Label(string.Format("<color={0}>{1}{2} {7}</color> {3:0.##} [{4:0.##}/{5:0.##}/{6:0.##}/{8}]\n    {9}", DebugColors[(int)base.ActionStatus], prefix, ShortPawnActionName, Lifetime, CreationTime, StartTime, StartTime + Lifetime, base.ActionScope.ToShortString(), startFrame, pawn));
        }

        public string Dump(bool full)
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (full || base.ActionStatus == ActionStatus.Running)
            {
                string statusText = base.ActionStatus.ToString();
                // A dead or missing pawn prints as empty text.
                string pawnText = ((pawn != null && !pawn.IsDead) ? ((object)pawn).ToString() : string.Empty);
                stringBuilder.AppendFormat("{1} {2} {7} ({9}) {3:0.##} [{4:0.##}/{5:0.##}/{6:0.##}/{8}]", DebugColors[(int)base.ActionStatus], statusText, ShortPawnActionName, Lifetime, CreationTime, StartTime, StartTime + Lifetime, base.ActionScope.ToShortString(), startFrame, pawnText);
            }
            return stringBuilder.ToString();
        }

        public PresentationPawn Pawn
        {
            get { return pawn; }
        }

        public PresentationBattleUnit AttackerBattleUnit
        {
            get { return Parent.AttackerBattleUnit; }
        }

        public PresentationBattleUnit DefenderBattleUnit
        {
            get { return Parent.DefenderBattleUnit; }
        }

        public virtual void CreatePawnAction(PresentationPawn pawn, ActionScope actionScope, PresentationBattle battle, bool blockingAction, bool blocksParent, int groupAction = -1)
        {
            Initialize(actionScope, battle, blockingAction);
            this.pawn = pawn;
            BlocksParent = blocksParent;
            GroupAction = groupAction;
        }

        public void CreatePawnAction(PresentationPawn pawn, ActionScope actionScope, PresentationBattle battle, bool blockingAction, int groupAction = -1)
        {
            // This overload makes the action block its parent exactly when it is itself a blocking
            // action.
            CreatePawnAction(pawn, actionScope, battle, blockingAction, blockingAction, groupAction);
        }

        public virtual void SetPawnActionParameters(PresentationChoreographyActionParameters pawnActionParameters)
        {
            SetParameters(pawnActionParameters);
        }

        public virtual void StartPawnAction()
        {
            Start();
        }

        public virtual void UpdatePawnAction()
        {
            Update();
            // hasTimedOut ensures that OnTimedOut runs only once per action, on the first update
            // after lifetime exceeds 15.
            if (lifetime > 15f && !hasTimedOut)
            {
                hasTimedOut = true;
                OnTimedOut();
            }
        }

        public virtual void OnPawnActionEnd()
        {
            OnEnd();
            // Raises PawnActionMaxLifeTime to this action's lifetime when that lifetime is larger,
            // keeping a running maximum.
            PawnActionMaxLifeTime = Mathf.Max(PawnActionMaxLifeTime, lifetime);
        }

        protected abstract void OnTimedOut();

        public override string ToString()
        {
            return string.Format(NameFormat, base.ToString(), pawn);
        }

        public void Release()
        {
        }
    }
}
