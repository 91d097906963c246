/*
 * Runs the pawn-level steps of a unit action in a fight choreography and reports on them for
 * debugging. A unit action creates pawn actions with CreatePawnAction, which files them into
 * numbered groups. StartPawnActions then launches each group from its head, and UpdatePawnActions
 * moves each group forward a frame at a time. Within a group, a blocking action holds back the
 * actions after it until it ends. When no pawn action is left to advance, OnPawnActionsEnd is
 * called. UnitActionBalanceFormation is one concrete action: it rebalances the defending unit's
 * formation and ends once that unit's pawns stop moving and turning.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System;

namespace Cyrotor.Mercury.Presentation
{
    /// <summary>
    /// Gives compact scope labels for the debug overlay and dumps.
    /// </summary>
    public static class ActionScopeExtensions
    {
        public static string ToShortString(this ActionScope actionScope)
        {
            switch (actionScope)
            {
                case ActionScope.None:
                    return "None";
                case ActionScope.Attacker:
                    return "Att";
                case ActionScope.Defender:
                    return "Def";
                case ActionScope.Both:
                    return "Both";
                default:
                    // Any value other than the four handled scopes throws rather than printing a
                    // blank label.
                    throw new ArgumentOutOfRangeException(nameof(actionScope));
            }
        }
    }
    
    /// <summary>
    /// Base for unit actions; it owns the grouped pawn actions and adds a timeout check on top of
    /// the choreography action lifecycle.
    /// </summary>
    public abstract class UnitAction : PresentationChoreographyAction
    {
        private string shortActionName;
        /// <summary>
        /// Keyed by group number, with -1 as the default group; each list is run in order. It stays
        /// null until the first pawn action is created, and every method treats null as "no pawn
        /// actions".
        /// </summary>
        private Dictionary<int, List<PawnAction>> choreographyPawnActionsDictionary;
        /// <summary>
        /// Set when CreatePawnAction adds a new key, so UpdatePawnActions can tell that the
        /// dictionary it is looping over has grown.
        /// </summary>
        private bool hasCreatedNewPawnActionGroup;

        protected string ShortActionName
        {
            get
            {
                if (shortActionName == null)
                {
                    // Strips the namespace and the "UnitAction" prefix from the full type name.
                    // For example, "Cyrotor.Mercury.Presentation.UnitActionBalanceFormation"
                    // becomes "BalanceFormation". This relies on every subclass sitting in this
                    // namespace with that prefix in its name.
                    shortActionName = GetType().FullName.Substring("Cyrotor.Mercury.Presentation.UnitAction".Length);
                }
                return shortActionName;
            }
        }

        public PresentationBattleUnit AttackerBattleUnit;
        public PresentationBattleUnit DefenderBattleUnit;

        private static string[] debugColors = {"#ffffff","#00ffff","#00ff00","#ee0000"};
        
        /// <summary>
        /// Draws one overlay line for this action, skipped once it has Ended unless displayEnded is
        /// set, then one indented line per pawn action. The bracket shows creation time, start
        /// time, start time plus lifetime, and start frame.
        /// </summary>
        public void OnDraw(bool displayEnded, string prefix)
        {
            if (displayEnded || ActionStatus != ActionStatus.Ended)
            {
                GUILayout.Label($"<color={debugColors[(int)ActionStatus]}>{prefix}{ShortActionName} {ActionScope.ToShortString()}</color> {Lifetime:0.##} [{CreationTime:0.##}/{StartTime:0.##}/{StartTime+Lifetime:0.##}/{startFrame}]");
            }

            if (choreographyPawnActionsDictionary == null) return;
            
            foreach (var pair in choreographyPawnActionsDictionary)
            {
                var group = pair.Key;
                var actions = pair.Value;
                if(actions == null) continue;
                int count = actions.Count;
                for (int i = 0; i < count; i++)
                {
                    var pawnAction = actions[i];
                    if (pawnAction != null)
                    {
                        // Each pawn action gets the same displayEnded flag, so it decides for
                        // itself whether to hide when ended.
                        pawnAction.OnDraw(displayEnded, $"    PawnAction[{i}-grp({group})] ");
                    }
                    else
                    {
                        // A null entry is still listed, so a broken slot is visible in the overlay
                        // instead of being skipped.
                        GUILayout.Label($"    PawnAction[{i}-grp({group})] is invalid!");
                    }
                }
            }
        }
        /// <summary>
        /// Builds the same report as OnDraw as text. Unless full is set, only Running entries are
        /// written. Null pawn actions are skipped here without any line.
        /// </summary>
        public string Dump(bool full)
        {
            StringBuilder sb = new StringBuilder();

            if (full || ActionStatus == ActionStatus.Running)
            {
                string status = ActionStatus.ToString();
                // Argument 0, the colour, is passed but not used by the format string, so the text
                // output carries no colour tag.
                sb.AppendFormat("{1} {2} {7} {3:0.##} [{4:0.##}/{5:0.##}/{6:0.##}/{8}]\n", debugColors[(int) ActionStatus], status, ShortActionName, Lifetime, CreationTime, StartTime, StartTime + Lifetime, ActionScope.ToShortString(),startFrame);                
            }

            if (choreographyPawnActionsDictionary == null) return sb.ToString();
            
            foreach (var pair in choreographyPawnActionsDictionary)
            {
                var group = pair.Key;
                var actions = pair.Value;
                if(actions == null) continue;
                int count = actions.Count;
                for (int i = 0; i < count; i++)
                {
                    var pawnAction = actions[i];
                    if (pawnAction != null)
                    {
                        if (full || pawnAction.ActionStatus == ActionStatus.Running)
                        {
                            sb.AppendFormat("    PawnAction[{0}-grp({1})] {2}\n", i, group, pawnAction.Dump(full));
                        }
                    }
                }
            }

            return sb.ToString();
        }


        /// <summary>
        /// Builds a T, binds it to this action's battle and sets this action as its parent, then
        /// appends it to the end of its group's list. That list position is the order in which
        /// StartNextPawnActions launches it.
        /// </summary>
        public T CreatePawnAction<T>(PresentationPawn pawn, ActionScope actionScope, bool blockingAction,bool blocksParent, int groupAction = -1) where T : PawnAction, new()
        {
            // The cast through object lets the generic T be handled as a PawnAction and then
            // returned as T.
            PawnAction pawnAction = (PawnAction)(object)new T();
            pawnAction.CreatePawnAction(pawn, actionScope, battle, blockingAction,blocksParent, groupAction);
            pawnAction.Parent = this;
            if (choreographyPawnActionsDictionary == null)
            {
                choreographyPawnActionsDictionary = new Dictionary<int, List<PawnAction>>();
            }
            choreographyPawnActionsDictionary.TryGetValue(groupAction, out var pawnActions);
            if (pawnActions == null)
            {
                pawnActions = new List<PawnAction>();
                choreographyPawnActionsDictionary.Add(groupAction, pawnActions);
                // Only a new group raises the flag. Adding to an existing list does not need it,
                // because UpdatePawnActions re-reads the list's Count on every step.
                hasCreatedNewPawnActionGroup = true;
            }
            pawnActions.Add(pawnAction);
            return (T)(object)pawnAction;
        }
        
        /// <summary>
        /// The blocking flag is also used as blocksParent, so a blocking pawn action made through
        /// this overload also keeps its parent waiting.
        /// </summary>
        public T CreatePawnAction<T>(PresentationPawn pawn, ActionScope actionScope, bool blockingAction,int groupAction = -1)where T : PawnAction, new(){
            return CreatePawnAction<T>(pawn, actionScope, blockingAction, blockingAction, groupAction);
        }

        /// <summary>
        /// Releases every non-null pawn action and empties each group list. The group keys stay in
        /// the dictionary.
        /// </summary>
        public void Release()
        {
            if (choreographyPawnActionsDictionary == null)
            {
                return;
            }
            foreach (KeyValuePair<int, List<PawnAction>> groupEntry in choreographyPawnActionsDictionary)
            {
                List<PawnAction> pawnActions = groupEntry.Value;
                if (pawnActions != null)
                {
                    int count = pawnActions.Count;
                    for (int i = 0; i < count; i++)
                    {
                        PawnAction pawnAction = pawnActions[i];
                        if (pawnAction != null)
                        {
                            pawnAction.Release();
                        }
                    }
                    pawnActions.Clear();
                    pawnActions = null;
                }
            }
        }
        
        /// <summary>
        /// With no pawn actions, the answer is this action's own blocking flag. Otherwise, only
        /// pawn actions that are Created or Running count, and only if they block or block the
        /// parent. Ended ones never hold the parent back.
        /// </summary>
        public bool IsAnyPawnActionBlocking()
        {
            if (choreographyPawnActionsDictionary == null)
            {
                return IsBlockingAction;
            }
            foreach (KeyValuePair<int, List<PawnAction>> groupEntry in choreographyPawnActionsDictionary)
            {
                List<PawnAction> pawnActions = groupEntry.Value;
                for (int i = pawnActions.Count - 1; i >= 0; i--)
                {
                    PawnAction pawnAction = pawnActions[i];
                    if (pawnAction.ActionStatus == ActionStatus.Created || pawnAction.ActionStatus == ActionStatus.Running)
                    {
                        if (pawnAction.IsBlockingAction || pawnAction.BlocksParent)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first action in the given group that belongs to the pawn, has started or is
        /// waiting (not None and not Ended), and is of type T. It returns null if the group does
        /// not exist or nothing matches.
        /// </summary>
        public T GetPawnAction<T>(int group, PresentationPawn pawn) where T : PawnAction
        {

            List<PawnAction> pawnActions;
            
            if (choreographyPawnActionsDictionary == null || !choreographyPawnActionsDictionary.TryGetValue(group, out pawnActions)) {
                return null;
            }
            int actionCount = pawnActions.Count;
            for (int i = 0; i < actionCount; i++)
            {
                PawnAction pawnAction = pawnActions[i];
                if (pawnAction.ActionStatus != ActionStatus.None 
                    && pawnAction.ActionStatus != ActionStatus.Ended
                    && pawnAction.Pawn == pawn)
                {
                    T result = pawnAction as T;
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Launches the head of every group. Each group runs on its own, so a blocking action in
        /// one group does not delay any other group.
        /// </summary>
        protected virtual void StartPawnActions()
        {
            if (choreographyPawnActionsDictionary == null)
            {
                return;
            }
            foreach (KeyValuePair<int, List<PawnAction>> groupEntry in choreographyPawnActionsDictionary)
            {
                int key = groupEntry.Key;
                StartNextPawnActions(0, key);
            }
        }
        /// <summary>
        /// StartNextPawnActions reads the dictionary without a null check, so at least one pawn
        /// action must have been created before this is called.
        /// </summary>
        protected virtual void StartPawnActions(int groupAction)
        {
            StartNextPawnActions(0, groupAction);
        }

        /// <summary>
        /// Called each frame. It updates Running actions, starts the next ones when a blocking
        /// action ends, and starts waiting actions once their group has begun. LastFrameUpdated
        /// makes sure no action is updated twice in the same frame.
        /// </summary>
        protected virtual void UpdatePawnActions()
        {
            if (choreographyPawnActionsDictionary == null)
            {
                return;
            }
            this.hasCreatedNewPawnActionGroup = false;
            // A shared frame stamp lets a restarted pass, shown below, skip actions that were
            // already updated this frame.
            int frameCount = Time.frameCount;
            // Stays true only if every non-null action is Ended or was already handled this frame.
            // An action that ends during this call also leaves it true, because of the continue
            // that follows.
            bool noActionUpdated = true;
            foreach (KeyValuePair<int, List<PawnAction>> groupEntry in choreographyPawnActionsDictionary)
            {
                int key = groupEntry.Key;
                List<PawnAction> groupActions = groupEntry.Value;
                bool isBlocked = false;
                bool hasGroupStarted = false;
                for (int i = 0; i < groupActions.Count; i++)
                {
                    PawnAction pawnAction = groupActions[i];
                    if (pawnAction != null)
                    {
                        // A group counts as started only after its first action has been Running
                        // or Ended. Later Created actions wait for this and are not started on
                        // their own.
                        if (i == 0 && (pawnAction.ActionStatus == ActionStatus.Running || pawnAction.ActionStatus == ActionStatus.Ended))
                        {
                            hasGroupStarted = true;
                        }
                        if (pawnAction.LastFrameUpdated != frameCount && pawnAction.ActionStatus != ActionStatus.Ended)
                        {
                            if (pawnAction.ActionStatus == ActionStatus.Running)
                            {
                                pawnAction.UpdatePawnAction();
                                pawnAction.LastFrameUpdated = frameCount;
                                if (pawnAction.ActionStatus == ActionStatus.Ended)
                                {
                                    if (i + 1 < groupActions.Count)
                                    {
                                        // When the action that just ended was blocking the rest of
                                        // the list, this releases the actions after it. For
                                        // example, in a group [A non-blocking, B blocking, C], C
                                        // starts here in the frame in which B ends.
                                        this.StartNextPawnActions(i + 1, key);
                                    }
                                    // Skipping the rest of the step means an action that finished
                                    // here neither marks the group as blocked nor counts as work
                                    // done. For example, a single action that ends this frame
                                    // triggers OnPawnActionsEnd in the same call.
                                    continue;
                                }
                                if (pawnAction.IsBlockingAction)
                                {
                                    // A Running blocking action stops later Created actions in
                                    // this group from being started this frame.
                                    isBlocked = true;
                                }
                            }
                            else if (pawnAction.ActionStatus == ActionStatus.Created && !isBlocked && hasGroupStarted)
                            {
                                this.StartNextPawnActions(i, key);
                                if (pawnAction.IsBlockingAction)
                                {
                                    isBlocked = true;
                                }
                            }
                            noActionUpdated = false;
                        }
                    }
                }
                // If a pawn action update created a new group, the foreach cannot go on over the
                // changed dictionary. The pass therefore starts over, and the frame stamp keeps
                // already updated actions from running twice.
                if (this.hasCreatedNewPawnActionGroup)
                {
                    UpdatePawnActions();
                    return;
                }
            }
            if (noActionUpdated)
            {
                this.OnPawnActionsEnd();
            }
        }
        protected virtual void OnPawnActionsEnd()
        {
            _ = VerboseLog;
        }

        /// <summary>
        /// Force-ends the given pawn's unfinished pawn actions, but only in groups keyed 100 or
        /// higher.
        /// </summary>
        protected void ClearLeftoverPawnActions(PresentationPawn attacker)
        {
            if (choreographyPawnActionsDictionary == null)
            {
                return;
            }
            foreach (KeyValuePair<int, List<PawnAction>> groupEntry in choreographyPawnActionsDictionary)
            {
                if (groupEntry.Key >= 100)
                {
                    List<PawnAction> pawnActions = groupEntry.Value;
                    if (pawnActions != null)
                    {
                        int count = pawnActions.Count;
                        for (int i = 0; i < count; i++)
                        {
                            PawnAction pawnAction = pawnActions[i];
                            if (pawnAction != null)
                            {
                                if (pawnAction.Pawn == attacker && pawnAction.ActionStatus != ActionStatus.Ended)
                                {
                                    var _ = VerboseLog;
                                    pawnActions[i].OnPawnActionEnd();
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Walks the group from startIndex and starts each Created action until it reaches a
        /// blocking action. Non-blocking actions start together. A blocking action that ends as
        /// soon as it starts does not stop the walk.
        /// </summary>
        private void StartNextPawnActions(int startIndex, int groupAction = -1)
        {
            List<PawnAction> pawnActions;
                choreographyPawnActionsDictionary.TryGetValue(groupAction, out pawnActions);
            if (pawnActions == null)
            {
                return;
            }
            int count = pawnActions.Count;
            for (int i = startIndex; i < count; i++)
            {
                PawnAction pawnAction = pawnActions[i];
                if (pawnAction != null && pawnAction.ActionStatus != ActionStatus.Ended)
                {
                    // An action that is already Running and blocking also stops the walk, so a
                    // restart from index 0 cannot get past it.
                    if (pawnAction.ActionStatus == ActionStatus.Running && pawnAction.IsBlockingAction)
                    {
                        break;
                    }
                    if (pawnAction.ActionStatus == ActionStatus.Created)
                    {
                        pawnAction.StartPawnAction();
                        if (pawnAction.ActionStatus != ActionStatus.Ended && pawnAction.IsBlockingAction)
                        {
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Entry point when the action is made; it copies the battle and both battle units out of
        /// the fight sequence.
        /// </summary>
        public virtual void CreateUnitAction(ref FightSequence fightSequence, ActionScope actionScope, bool blockingAction = true)
        {
            this.Initialize(actionScope, ref fightSequence, blockingAction);
            var _ = VerboseLog;
        }

        public virtual void SetUnitActionParameters(PresentationChoreographyActionParameters actionParameters)
        {
            this.SetParameters(actionParameters);
            var _ = VerboseLog;
        }

        public virtual void StartUnitAction()
        {
            this.Start();
            var _ = VerboseLog;
        }
        /// <summary>
        /// After the base update, OnTimedOut is called once, and only once, as soon as the lifetime
        /// passes 30. hasTimedOut keeps it from firing again on later frames.
        /// </summary>
        public virtual void UpdateUnitAction()
        {
            Update();
            if (lifetime > 30f && !hasTimedOut)
            {
                hasTimedOut = true;
                OnTimedOut();
            }
        }
        /// <summary>
        /// fightSequence is passed by ref, and only its Battle and its two battle units are read.
        /// </summary>
        protected void Initialize(ActionScope actionScope, ref FightSequence fightSequence, bool blockingAction = true)
        {
            this.Initialize(actionScope, fightSequence.Battle, blockingAction);
            AttackerBattleUnit = fightSequence.AttackerBattleUnit;
            DefenderBattleUnit = fightSequence.DefenderBattleUnit;
        }
        protected abstract void OnTimedOut();
        
        /// <summary>
        /// Besides ending, it records the largest lifetime seen so far in UnitActionMaxLifeTime.
        /// </summary>
        protected virtual void OnUnitActionEnd()
        {
            this.OnEnd();
            if (VerboseLog)
            {
                Diagnostics.Log(string.Format("[PresentationChoreography] OnUnitActionEnd {0} at {1} / {2}.", this, Time.realtimeSinceStartup, Time.frameCount));
            }
            UnitActionMaxLifeTime = Mathf.Max(UnitActionMaxLifeTime, this.lifetime);
        }
    }
    /// <summary>
    /// Pairs a name with an animation event list for serialization.
    /// </summary>
    internal struct AnimationTimelineHolder : Cyrotor.Serialization.ISerializable
    {
        public AnimationTimelineHolder(string name, List<PresentationPawn.AnimationEvent> animationTimeline)
        {
            this.Name = name;
            this.AnimationTimeline = animationTimeline;
        }
        /// <summary>
        /// Each field is overwritten with what the serializer returns under the keys "name" and
        /// "animationTimeline".
        /// </summary>
        public void Serialize(Cyrotor.Serialization.Serializer serializer)
        {
            this.Name = serializer.SerializeElement<string>("name", this.Name);
            this.AnimationTimeline = serializer.SerializeElement<PresentationPawn.AnimationEvent>("animationTimeline", this.AnimationTimeline);
        }
        public string Name;
        public List<PresentationPawn.AnimationEvent> AnimationTimeline;
    }
    /// <summary>
    /// Rebalances the defending unit's formation and ends once none of that unit's pawns are moving
    /// or turning.
    /// </summary>
    public class UnitActionBalanceFormation : UnitAction
    {
        private PresentationUnit defenderUnit;
        public override void CreateUnitAction(ref FightSequence fightSequence, ActionScope actionScope, bool blockingAction = true)
        {
            base.CreateUnitAction(ref fightSequence, actionScope, blockingAction);
            PresentationBattleUnit defenderBattleUnit = fightSequence.DefenderBattleUnit;
            // Keeps the defender's unit so the later start and update calls need no fight
            // sequence.
            defenderUnit = defenderBattleUnit.PresentationUnit;
        }

        /// <summary>
        /// Missing parameters, or parameters of another type, end the action at once without
        /// touching the formation.
        /// </summary>
        public override void StartUnitAction()
        {
            base.StartUnitAction();
            if(Parameters == null)
            {
                this.OnUnitActionEnd();
                return;
            }
            UnitActionBalanceFormationParameters unitActionBalanceFormationParameters = Parameters as UnitActionBalanceFormationParameters;
            if (unitActionBalanceFormationParameters == null)
            {
                this.OnUnitActionEnd();
                return;
            }
            bool delayAnimation = unitActionBalanceFormationParameters.DelayAnimation;
            bool to = unitActionBalanceFormationParameters.MovePawns;
            // When TestSafe is set, it takes priority over MovePawns. The formation is then moved
            // only if the defending unit is not currently safe.
            if (unitActionBalanceFormationParameters.TestSafe)
            {
                to = !defenderUnit.IsSafe;
            }
            defenderUnit.DoBalanceFormation(to, false);
        }
        /// <summary>
        /// The end check runs every frame, and it runs even when StartUnitAction has already ended
        /// the action early.
        /// </summary>
        public override void UpdateUnitAction()
        {
            base.UpdateUnitAction();
            if (defenderUnit.IsAnyPawnMoving(false))
                return;
            if (defenderUnit.IsAnyPawnTurning())
                return;
            this.OnUnitActionEnd();
        }
        /// <summary>
        /// Tells the battle about the timeout. An error is logged unless the fail-safe lifetime
        /// setting is meant to end actions quietly.
        /// </summary>
        protected override void OnTimedOut()
        {
            this.battle.OnTimeOut();
            
            if (!EndActionOnFailSafeLifeTime)
            {
                Diagnostics.LogError("UnitAction(" + ShortActionName + ") has timed out!");
            }
        }
    }
    /// <summary>
    /// TestSafe is not set by the constructor, so it stays false unless a caller sets it
    /// afterwards.
    /// </summary>
    public class UnitActionBalanceFormationParameters : PresentationChoreographyActionParameters
    {
        public UnitActionBalanceFormationParameters(bool delayAnimation, bool movePawns, bool turnPawns)
        {
            DelayAnimation = delayAnimation;
            MovePawns = movePawns;
            TurnPawns = turnPawns;
        }
        public bool DelayAnimation;
        public bool MovePawns;
        public bool TurnPawns;
        public bool TestSafe;
    }
}
