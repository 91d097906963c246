/*
 * Keeps the chat window's participant panel in step with the session, with one pooled
 * ChatParticipantLine per member. PostLoad must run first to store the chat window and prepare the
 * pool from the sample row, and SetSession must run before the panel is shown. On show it
 * subscribes to member changes and adds a row for each current member. An added member goes
 * through a coroutine that waits for its member data, a removed member's row returns to the pool,
 * and any other change refreshes the row. On hide it stops a pending add coroutine and
 * unsubscribes, and when the hide ends it removes the rows of the members still in the session.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class ChatParticipantsShowable : UIShowable
    {
        [SerializeField]
        private UITransform chatParticipantLinesTable;

        [SerializeField]
        private ChatParticipantLine chatParticipantLineSample;

        private Session.Session session;

        private ChatWindow chatWindow;
        private Pool<ChatParticipantLine> chatParticipantLinesPool;
        private UnityCoroutine addParticipantCoroutine;
        /// <summary>
        /// Maps each member to its bound row from the pool, and rejects a second row for the same
        /// member.
        /// </summary>
        private Dictionary<Member, ChatParticipantLine> chaẗParticipantLinesPerMember = new Dictionary<Member, ChatParticipantLine>();

        public void PostLoad(ChatWindow chatWindow)
        {
            this.chatWindow = chatWindow;

            this.chatParticipantLinesPool.Load(this.chatParticipantLinesTable, this.chatParticipantLineSample);
            // The sample is only a template for the pool, so it stays hidden and just the pooled
            // copies appear.
            this.chatParticipantLineSample.UITransform.VisibleSelf = false;
        }

        public void PreUnload()
        {
            this.chatParticipantLinesPool.Unload();

            this.chatWindow = null;
        }

        public void SetSession(Session.Session session)
        {
            this.session = session;
        }

        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);

            // The subscription is made before existing members are listed, so a change raised
            // during the loop still reaches the handler.
            this.session.MemberChange += Session_MemberChange;

            foreach (Member member in this.session.Members)
            {
                this.AddParticipant(member);
            }
        }

        protected override void OnBeginHide(bool instant)
        {
            base.OnBeginHide(instant);

            if (this.addParticipantCoroutine?.Coroutine != null)
            {
                base.StopCoroutine(this.addParticipantCoroutine.Coroutine);
                this.addParticipantCoroutine = null;
            }

            this.session.MemberChange -= this.Session_MemberChange;
        }

        protected override void OnEndHide(bool instant)
        {
            foreach (Member member in this.session.Members)
            {
                this.RemoveParticipant(member);
            }

            base.OnEndHide(instant);
        }

        /// <summary>
        /// Without member data for the member's network identifier this logs and adds nothing.
        /// Event-driven adds therefore go through DoAddParticipant, which waits for that data
        /// first.
        /// </summary>
        private void AddParticipant(Member member)
        {
            MemberData memberData;
            if (!this.session.TryGetMemberData(member.NetworkIdentifier, out memberData))
            {
                Diagnostics.LogError(string.Format("Could not find any MemberData for NetworkIdentifier {0}", member.NetworkIdentifier));
                return;
            }

            if (this.chaẗParticipantLinesPerMember.ContainsKey(member))
            {
                Diagnostics.LogError($"Member {memberData.UserName} already has a ChatParticipantLine.");
                return;
            }

            ChatParticipantLine chatParticipantLine = this.chatParticipantLinesPool.GetOrCreateItem();
            this.chaẗParticipantLinesPerMember.Add(member, chatParticipantLine);
            chatParticipantLine.Bind(member, this.chatWindow);
            chatParticipantLine.UITransform.VisibleSelf = true;
        }

        private void RemoveParticipant(Member member)
        {
            ChatParticipantLine chatParticipantLine;
            if (!this.chaẗParticipantLinesPerMember.TryGetValue(member, out chatParticipantLine))
            {
                Diagnostics.LogError(string.Format("Could not find ChatParticipantLine to remove for NetworkIdentifier {0}", member.NetworkIdentifier));
                return;
            }
            // The row is hidden and unbound before it goes back to the pool, so a reused row keeps
            // no previous member.
            chatParticipantLine.UITransform.VisibleSelf = false;
            chatParticipantLine.Unbind();
            this.chaẗParticipantLinesPerMember.Remove(member);
            this.chatParticipantLinesPool.ReleaseItem(chatParticipantLine);
        }

        private void RefreshParticipant(Member member)
        {
            ChatParticipantLine chatParticipantLine;
            if (!this.chaẗParticipantLinesPerMember.TryGetValue(member, out chatParticipantLine))
            {
                Diagnostics.LogError(string.Format("Could not find ChatParticipantLine to refresh for NetworkIdentifier {0}", member.NetworkIdentifier));
                return;
            }

            chatParticipantLine.Refresh();
        }
        
        private IEnumerator DoAddParticipant(Member member)
        {
            // The data is checked once per frame. Starting at 10, each failed check before the
            // counter reaches zero decrements it and yields one frame. So after ten yielded
            // frames, the eleventh failed check logs and stops.
            int watchDog = 10;

            while (!session.TryGetMemberData(member.NetworkIdentifier, out MemberData memberData))
            {
                if (watchDog == 0)
                {
                    Diagnostics.LogError(string.Format("Could not find any MemberData for NetworkIdentifier {0}", member.NetworkIdentifier));
                    yield break;
                }

                watchDog--;
                yield return null;
            }

            // AddParticipant checks the member data again and rejects duplicates, so it may still
            // log and skip.
            AddParticipant(member);
        }

        /// <summary>
        /// Clearing the handle keeps OnBeginHide from trying to stop a coroutine that already
        /// failed.
        /// </summary>
        private void AddParticipantCoroutineException(object sender, CoroutineExceptionEventArgs args)
        {
            Cyrotor.UI.Diagnostics.LogException(args.Exception, 1);
            this.addParticipantCoroutine = null;
        }

        private void Session_MemberChange(object sender, MemberChangeEventArgs e)
        {
            if (e.MemberChangeAction == MemberChangeAction.Add)
            {
                // The handle is kept so that OnBeginHide can stop this coroutine if the panel
                // hides before the member data arrives.
                this.addParticipantCoroutine = UnityCoroutine.StartCoroutine<Member>(this, DoAddParticipant, e.Member, this.AddParticipantCoroutineException);
            }
            else if (e.MemberChangeAction == MemberChangeAction.Remove)
            {
                // This runs synchronously. If no row exists for the member, for example because
                // its add coroutine has not finished yet, it logs an error and returns.
                this.RemoveParticipant(e.Member);
            }
            else
            {
                // Any action other than Add or Remove refreshes the row's name, color and mute
                // state.
                this.RefreshParticipant(e.Member);
            }
        }
    }
}
