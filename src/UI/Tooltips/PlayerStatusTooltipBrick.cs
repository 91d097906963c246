/*
 * Lists every major empire's multiplayer status, plus a description of the local player's own
 * status. Bind proceeds only in a multiplayer session, after both the game and sandbox snapshots
 * have refreshed at least once. Line items are pooled: PostLoad reserves 10, and RefreshLines
 * grows the pool to the number of majors, refreshes one line per empire, sorts them by empire
 * index and reorders their transforms to match. Unbind hides the lines in use and clears the
 * current references.
 */
using System;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
    public class PlayerStatusTooltipBrick : TooltipBrick
    {
        [SerializeField]
        private UILabel localPlayerStatusDescription;
        [SerializeField]
        private UITransform linesGroup;
        [SerializeField]
        private PlayerStatusTooltipBrick_Line lineSample;

        private PlayerStatusTooltipBrick_Line[] allLines;
        /// <summary>
        /// The lines shown for the current bind: the first majorCount entries of allLines, sorted
        /// by empire index.
        /// </summary>
        private PlayerStatusTooltipBrick_Line[] currentLines;

        /// <inheritdoc/>
        public override void PostLoad()
        {
            base.PostLoad();
            this.ReserveLines(10);
        }

        /// <inheritdoc/>
        public override void PreUnload()
        {
            // Only the array reference is dropped; the child objects are not touched here.
            this.allLines = null;
            base.PreUnload();
        }

        /// <inheritdoc/>
        public override void Unbind()
        {
            int currentItemsCount = this.currentLines?.Length ?? 0;
            for (int i = 0; i < currentItemsCount; ++i)
            {
                this.currentLines[i].Clear();
                this.currentLines[i] = null;
            }
        }

        /// <inheritdoc/>
        protected override bool Bind(string message, object target, object context)
        {
            if (!base.Bind(message, target, context))
            {
                return false;
            }

            // Bind fails until both snapshots hold data, since the description and lines read
            // empire info from them.
            if (!Snapshots.GameSnapshot.HasBeenRefreshedSinceStarted)
            {
                return false;
            }
            if (!Snapshots.SandboxSnapshot.HasBeenRefreshedSinceStarted)
            {
                return false;
            }
            ISessionService sessionService = Services.GetService<ISessionService>();
            if (sessionService?.Session == null || sessionService.Session.SessionMode != SessionMode.Multiplayer)
            {
                return false;
            }

            this.RefreshLocalPlayerStatusDescription();
            this.RefreshLines();

            return true;
        }

        private void RefreshLocalPlayerStatusDescription()
        {
            int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

            UIPlayerStatus localStatus = PresentationUtils.Multiplayer.GetUIPlayerStatus(localEmpireIndex);
            // A None status hides the description instead of showing a mapper title.
            bool visible = localStatus != UIPlayerStatus.None;
            this.localPlayerStatusDescription.UITransform.VisibleSelf = visible;
            if (visible)
            {
                var uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(localStatus);
                this.localPlayerStatusDescription.Text = uiMapper?.Title ?? Utils.TextUtils.ErrorText(
                    "Missing UIMapper for " + nameof(UIPlayerStatus) + " value:'" + localStatus.ToString() + "'.");
            }
        }

        private void RefreshLines()
        {
            int majorCount = Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;
            ReserveLines(majorCount);
            // Resized to exactly majorCount so Array.Sort sees no trailing unused slots; every
            // slot is filled in the loop below.
            Array.Resize(ref this.currentLines, majorCount);
            this.HideAllLines();

            for (int i = 0; i < majorCount; i++)
            {
                allLines[i].Refresh(i);
                currentLines[i] = allLines[i];
            }
            // Sorts through the lines' IComparable, by empire index; SetSiblingIndex then orders
            // the transforms to match the array.
            Array.Sort(currentLines);
            for (int i = 0; i < majorCount; ++i)
            {
                currentLines[i].transform.SetSiblingIndex(i);
            }
        }

        private void ReserveLines(int count)
        {
            // The pool only grows; a smaller count keeps the existing lines.
            if ((this.allLines?.Length ?? 0) < count)
            {
                this.linesGroup.ReserveChildren(count, this.lineSample.transform, "Item");
                this.allLines = this.linesGroup.GetComponentsInChildren<PlayerStatusTooltipBrick_Line>();
            }
        }

        private void HideAllLines()
        {
            int itemCount = this.allLines?.Length ?? 0;
            for (int i = 0; i < itemCount; ++i)
            {
                this.allLines[i].UITransform.VisibleSelf = false;
            }
        }
    }
}
