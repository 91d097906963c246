/*
 * Shows one session slot in a competitor list: a background colored from the session palette, a
 * title marking the local player or an AI, and, for other slots, a drop list of the personae
 * available to that slot. Bind caches the slot and session, fills allPersonae from the player
 * profile slot controller and feeds the drop list. Refresh selects the slot's current persona, and
 * choosing an entry sends it back to the controller for that slot. Unbind clears the cached state
 * so the component can be bound again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Animators;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class TGACompetitorSlot : UIComponent
    {
        #region Serialized Fields
        [SerializeField]
        private UILabel title;
        [SerializeField]
        private UIImage portrait;
        [SerializeField]
        private UISquircleImage coloredBackground;
        [SerializeField]
        private UIDropList personasDropList;
        #endregion

        #region Public Properties
        public int SlotIndex
        {
            get { return this.slotIndex; }
        }
        #endregion

        #region Private Fields
        /// <summary>
        ///     0 means that it is our own slot.
        /// </summary>
        private int slotIndex = -1;
        private SessionSlot sessionSlot;
        private Session.Session session;
        /// <summary>
        /// Holds the drop list index to return to when PersonasDropList_SelectionChange refuses a
        /// choice.
        /// </summary>
        private int previouslySelectedIndex;
        /// <summary>
        /// Holds the personae filled by the controller for the bound slot. Drop list indices map
        /// onto it because uiInternalEnumerable is copied from it in the same order.
        /// </summary>
        private ListOfStruct<AvailablePersona> allPersonae = new ListOfStruct<AvailablePersona>();
        /// <summary>Added to avoid a runtime allocation of a wrapper when calling UIDropList.Bind(IEnumerable).</summary>
        private readonly List<AvailablePersona> uiInternalEnumerable = new List<AvailablePersona>();
        private IPlayerProfileSlotController profileSlotControllerService;
        #endregion

        #region Private Properties
        private bool IsSlotOfLocalPlayer
        {
            get
            {
                // A missing slot, session or local member counts as not local.
                if (this.sessionSlot == null || this.session == null || this.session.LocalMember == null)
                    return false;

                return this.sessionSlot.AssignedUser == this.session.LocalMember;
            }
        }
        #endregion

        #region Public Methods
        public void Bind(SessionSlot sessionSlot, Session.Session session)
        {
            this.profileSlotControllerService = Services.GetService<IPlayerProfileSlotController>();

            this.slotIndex = sessionSlot.Index;
            this.sessionSlot = sessionSlot;
            this.session = session;

            // Fills allPersonae by reference for this slot index before the drop list is bound
            // from it below.
            this.profileSlotControllerService.FillAvailablePersonaeForSlot(this.slotIndex, ref this.allPersonae);
            // ColorIndex picks the slot's entry in the palette's major empire colors. The gradient
            // runs from the primary color at its start to the secondary color at its end.
            PaletteColor paletteColor = session.GetCurrentPalette().MajorEmpiresColors[this.sessionSlot.ColorIndex];
            this.coloredBackground.Gradient.ColorKeys = new GradientColorKey[]
            {
                new GradientColorKey
                {
                    color = paletteColor.PrimaryColor,
                    time = 0.0f
                },
                new GradientColorKey
                {
                    color = paletteColor.SecondaryColor,
                    time = 1.0f
                }
            };
            // The local player's slot offers no persona choice: its drop list is hidden and left
            // unbound.
            if (IsSlotOfLocalPlayer)
            {
                this.title.Text = "Me";
                this.personasDropList.UITransform.VisibleSelf = false;
            }
            else
            {
                this.title.Text = "AI";
                int personaCount = this.allPersonae.Length;
                for (int iPersona = 0; iPersona < personaCount; iPersona++)
                {
                    // Entries are copied one by one into a List so that the drop list can
                    // enumerate them.
                    uiInternalEnumerable.Add(this.allPersonae.Data[iPersona]);
                }
                this.personasDropList.Bind(this.uiInternalEnumerable);
                this.personasDropList.UITransform.VisibleSelf = true;
            }

            this.Refresh();
        }

        public void Unbind()
        {
            this.personasDropList.Unbind();
            this.slotIndex = -1;
            this.sessionSlot = null;
            this.session = null;

            this.allPersonae.Clear();
            this.uiInternalEnumerable.Clear();
        }

        public void Refresh()
        {
            // Only slots with an index above zero look up their persona, since the field comment
            // marks zero as the own slot.
            if (this.slotIndex > 0)
            {
                PersonaSummary.PersonaUniqueKey personaUniqueKey = this.sessionSlot.PersonaSummary.Key;

                // The lookup matches both domain and identifier. With no match, the index is -1,
                // and that is the value passed to SelectIndex.
                int index = GetIndexOfAvailablePersona(personaUniqueKey.Domain, personaUniqueKey.UniqueIdentifier);
                this.personasDropList.SelectIndex(index, shouldSendNotification: true);
                // Stores the index the drop list reports after selecting, not the computed one.
                this.previouslySelectedIndex = this.personasDropList.SelectedIndex;
            }
        }
        #endregion

        #region Protected Methods
        protected override void Load()
        {
            // The drop list is loaded before the base load. It is then configured with
            // BindPersonaEntry as its item binder and hooked to selection changes.
            this.personasDropList.LoadIfNecessary();
            base.Load();

            this.personasDropList.Configure(this.BindPersonaEntry, null);
            this.personasDropList.SelectionChange += this.PersonasDropList_SelectionChange;
        }

        protected override void Unload()
        {
            this.personasDropList.SelectionChange -= this.PersonasDropList_SelectionChange;

            base.Unload();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns the first index whose key matches both the domain and the identifier. It returns
        /// -1 when none matches, including when allPersonae is empty.
        /// </summary>
        private int GetIndexOfAvailablePersona(PersonaSummary.PersonaDomain personaDomainKey, long personaUniqueIdentifierKey, bool getAllowed = true)
        {
            // Linear search because it is assumed that we operate on a small list.
            int listLength = this.allPersonae.Length;
            for (int index = 0; index < listLength; index++)
            {
                ref readonly PersonaSummary.PersonaUniqueKey personaUniqueKey = ref this.allPersonae.Data[index].PersonaSummary.Key;
                if (personaUniqueKey.Domain == personaDomainKey && personaUniqueKey.UniqueIdentifier == personaUniqueIdentifierKey)
                {
                    return index;
                }
            }

            return -1;
        }

        private void BindPersonaEntry(UITransform item, object entry)
        {
            AvailablePersona availablePersona = (AvailablePersona)entry;

            var dropListItem = item.GetComponent<TGAPersonaDropListItem>();
            // An item with a TGAPersonaDropListItem draws the entry itself. Otherwise, the item's
            // label shows the persona's localized title and the slot's portrait takes the
            // persona's texture.
            if (dropListItem != null)
            {
                // First and last are found by comparing only UniqueIdentifier with the first and
                // last entries of allPersonae. For example, the entry sharing Data[0]'s identifier
                // gets isFirst set to true.
                var isFirst = availablePersona.PersonaSummary.Key.UniqueIdentifier == this.allPersonae.Data[0].PersonaSummary.Key.UniqueIdentifier;
                var isLast = availablePersona.PersonaSummary.Key.UniqueIdentifier == this.allPersonae.Data[allPersonae.Length-1].PersonaSummary.Key.UniqueIdentifier;
                dropListItem.Refresh(ref availablePersona, isFirst, isLast);
            }
            else
            {
                // Fallback
                item.GetComponent<UILabel>().Text = Utils.TextUtils.Localize(Utils.DataUtils.GetTitle(availablePersona.Name));
                this.portrait.Texture = availablePersona.PortraitTexture;
            }
        }

        private void PersonasDropList_SelectionChange(IUIDropList droplist, int selectedIndex)
        {
            IPlayerProfileSlotController profileSlotControllerService = Services.GetService<IPlayerProfileSlotController>();

            // The entry is read at the drop list's SelectedIndex, not at the selectedIndex
            // argument. It is held by reference, so the summary passed to the controller below is
            // the stored one.
            ref AvailablePersona availablePersona = ref this.allPersonae.Data[this.personasDropList.SelectedIndex];

            // An entry flagged OnlyForFreeUsers is not applied. Instead, the URL taken from its
            // description is opened and the previous index is selected again with notification.
            if ((availablePersona.FailureFlags & AvailablePersona.PersonaAvailabilityFlags.OnlyForFreeUsers) != 0)
            {
                UnityEngine.Application.OpenURL(Utils.DataUtils.GetDescription(availablePersona.Name));
                this.personasDropList.SelectIndex(this.previouslySelectedIndex, shouldSendNotification: true);
                return;
            }
            
            // Keep the selection.
            this.previouslySelectedIndex = this.personasDropList.SelectedIndex;
            // Only an accepted choice updates previouslySelectedIndex and reaches the controller,
            // keyed by the session slot's index.
            profileSlotControllerService.SetRemotePersonaForSlot(this.sessionSlot.Index, ref availablePersona.PersonaSummary);
        }
        #endregion
    }
}
