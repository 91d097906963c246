/*
 * Debug window for the player profile service. On layout events, while no profile service is held,
 * it looks up the profile, persona listing and custom personae services. Once the profile service
 * is found, the window draws by its connection status: a login form, a pending notice, or, when
 * connected, a four-tab toolbar. The tabs drive service calls: posting, getting and deleting the
 * player persona, toggling autosave and disconnecting; fetching and locally filling the persona
 * library, filtered by domain; showing per-preset availability flags for influencers; and listing
 * custom personae with add and champion actions. Tab and domain labels come from enum names built
 * once in the static constructor. The influencer preset list is static, built lazily on first view
 * and shared by every instance.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.PlayerProfile;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
    public class FloatingWindow_PlayerProfile : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
    {
        /// <summary>
        /// Toolbar indices are cast straight to this enum, so tab order here is the order shown and
        /// the values must stay 0..3.
        /// </summary>
        private enum PlayerProfileTabs
        {
            Profile,
            Library,
            Influencer,
            CustomPersona
        }

        /// <summary>
        /// Filled once by the static constructor and shared by all instances of the window.
        /// </summary>
        private static string[] toolbarTabs;
        private static string[] domainTabs;
        /// <summary>
        /// Null until the Influencer tab is first drawn; then built once and shared by all
        /// instances.
        /// </summary>
        private static List<PersonaPresetDefinition> personaInfluencers;

        private PlayerProfileTabs currentTab;

        /// <summary>
        /// Set from the domain toolbar index; only library rows whose key has this domain are
        /// listed.
        /// </summary>
        private PersonaSummary.PersonaDomain currentDomain;

        private string username = string.Empty;
        private string password = string.Empty;
        
        /// <summary>
        /// All three are assigned together by the layout-time lookup. Only this one is tested for
        /// null before the other states are drawn; the other two are used as returned.
        /// </summary>
        private IPlayerProfileService playerProfileService;
        private IPersonaListingService personaListingService;
        private ICustomPersonaeService customPersonaeService;

        /// <summary>
        /// Local copy of the library; it changes only when Fill library clears and refills it.
        /// </summary>
        private ListOfStruct<AvailablePersona> availablePersonae = new ListOfStruct<AvailablePersona>();

        private Vector2 personaeScroll;

        /// <summary>
        /// Refilled from the service after the lookup and after each add attempt.
        /// </summary>
        private ListOfStruct<PersonaSummary> customPersonae = new ListOfStruct<PersonaSummary>();
        
        static FloatingWindow_PlayerProfile()
        {
            FloatingWindow_PlayerProfile.toolbarTabs = Enum.GetNames(typeof(PlayerProfileTabs));
            FloatingWindow_PlayerProfile.domainTabs = Enum.GetNames(typeof(PersonaSummary.PersonaDomain));
        }

        protected override void OnDrawWindowClientArea(int instanceId)
        {
            if (!this.IsVisible)
            {
                return;
            }

            GUI.color = Color.white;
            GUI.backgroundColor = Color.white;

            // The branches below never return early, so this BeginVertical is always matched by
            // the EndVertical after the switch.
            GUILayout.BeginVertical("Widget.ClientArea", new[] { GUILayout.ExpandWidth(true) });

            if (this.playerProfileService == null)
            {
                DrawWindow_NoService();
            }
            else
            {
                // Every status other than Connecting or Connected falls to the login form.
                switch (this.playerProfileService.ConnectionStatus)
                {
                    case PlayerProfileConnectionStatus.Connecting:
                        DrawWindow_PendingRequest();
                        break;
                    case PlayerProfileConnectionStatus.Connected:
                        DrawWindow_Connected();
                        break;
                    default:
                        DrawWindow_NotConnected();
                        break;
                }
            }

            GUILayout.EndVertical();
        }

        private void DrawWindow_NoService()
        {
            GUILayout.Label("Waiting for the G2G service...");
            
            // IMGUI expects the same controls in a frame's Layout and Repaint passes. Doing the
            // lookup only in Layout means a service that appears mid-frame changes the drawn
            // branch from the next Layout pass instead.
            if (Event.current.type == EventType.Layout)
            {
                this.playerProfileService = Cyrotor.Framework.Services.GetService<IPlayerProfileService>();
                this.personaListingService = Cyrotor.Framework.Services.GetService<IPersonaListingService>();
                this.customPersonaeService = Cyrotor.Framework.Services.GetService<ICustomPersonaeService>();

                // Runs right after the lookup, only when the custom personae service was found.
                if (this.customPersonaeService != null)
                {
                    this.customPersonaeService.FillAvailablePersona(this.customPersonae);
                }
            }
        }

        private void DrawWindow_PendingRequest()
        {
            GUILayout.Label("Pending request...");
        }

        private void DrawWindow_NotConnected()
        {
            // Text is kept in fields across frames. The password is masked with '*' and capped at
            // 25 characters.
            this.username = GUILayout.TextField(this.username);
            this.password = GUILayout.PasswordField(this.password, '*', 25);

            if (GUILayout.Button("Connect"))
            {
                this.playerProfileService.Connect(this.username, this.password);
            }
        }

        private void DrawWindow_Connected()
        {
            // Toolbar returns the clicked index, which is cast back to the tab enum; the default
            // case below is reached only if an index falls outside 0..3.
            this.currentTab = (PlayerProfileTabs)GUILayout.Toolbar((int)this.currentTab, toolbarTabs, "PopupWindow.ToolbarButton");
            
            switch (this.currentTab)
            {
                case PlayerProfileTabs.Profile:
                    DrawWindow_Profile();
                    break;
                case PlayerProfileTabs.Library:
                    Drawindow_Library();
                    break;
                case PlayerProfileTabs.Influencer:
                    DrawWindow_Influencer();
                    break;
                case PlayerProfileTabs.CustomPersona:
                    DrawWindow_CustomPersona();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void DrawWindow_CustomPersona()
        {
            if (GUILayout.Button("Add new persona"))
            {
                // The list is refilled from the service right after the add attempt, so the rows
                // below reflect it on this draw.
                this.customPersonaeService.TryAddNewCustomPersona();

                this.customPersonaeService.FillAvailablePersona(this.customPersonae);
            }

            GUILayout.Space(10);

            for (int index = 0; index < this.customPersonae.Length; ++index)
            {
                // Taken by ref so the struct entry is read in place rather than copied.
                ref PersonaSummary personaSummary = ref this.customPersonae.Data[index];

                GUILayout.BeginHorizontal();
                GUILayout.Label($"{personaSummary.PersonaContent.Name} {index}");

                // The current champion's row has no button; clicking another row passes that row's
                // index to the service.
                if (index != this.customPersonaeService.ChampionPersonaIndex)
                {
                    if (GUILayout.Button("Champion persona"))
                    {
                        this.customPersonaeService.SetChampionPersona(index);
                    }
                }

                GUILayout.EndHorizontal();
            }
        }

        private void Drawindow_Library()
        {
            if (GUILayout.Button("Get library"))
            {
                // GetPersonae only asks the service; the rows below change only when Fill library
                // copies its data into the local list.
                this.personaListingService.GetPersonae();
            }

            if (GUILayout.Button("Fill library"))
            {
                this.availablePersonae.Clear();
                this.personaListingService.FillAvailablePersona(this.availablePersonae, true);
            }

            this.currentDomain = (PersonaSummary.PersonaDomain)GUILayout.Toolbar((int)this.currentDomain, domainTabs, "PopupWindow.ToolbarButton");

            // Returning before BeginScrollView keeps Begin/EndScrollView paired when there is
            // nothing to list.
            if (this.availablePersonae.Length == 0)
            {
                GUILayout.Label("Fill library to see all available personae");
                return;
            }

            this.personaeScroll = GUILayout.BeginScrollView(this.personaeScroll);

            int availablePersonaeLength = availablePersonae.Length;
            for (int i = 0; i < availablePersonaeLength; i++)
            {
                ref AvailablePersona availablePersona = ref availablePersonae.Data[i];
                // Entries of other domains are skipped, so switching the domain tab filters the
                // same filled list without refetching.
                if (availablePersona.PersonaSummary.Key.Domain == currentDomain)
                {
                    GUILayout.Label($"{availablePersona.Name} ({availablePersona.PersonaSummary.Key.UniqueIdentifier})");
                }
            }

            GUILayout.EndScrollView();
        }

        private void DrawWindow_Profile()
        {
            GUILayout.Label("Connected");
            GUILayout.Label($"Token {this.playerProfileService.PlayerProfileSummary.LocalData.Token}");

            GUILayout.Space(10);
            
            if (GUILayout.Button("Post persona"))
            {
                this.playerProfileService.PostPlayerPersona();
            }

            if (GUILayout.Button("Get persona"))
            {
                this.playerProfileService.GetPlayerPersona();
            }

            if (GUILayout.Button("Delete persona"))
            {
                this.playerProfileService.DeletePlayerPersona();
            }

            // The label reflects the current flag, so one button both turns autosave on and off.
            string text = this.playerProfileService.ActivatePersonaRemoteSave ? "Deactivate autosave" : "Activate autosave";
            if (GUILayout.Button(text))
            {
                this.playerProfileService.ActivatePersonaRemoteSave = !this.playerProfileService.ActivatePersonaRemoteSave;
            }
            
            if (GUILayout.Button("Disconnect"))
            {
                this.playerProfileService.Disconnect();
            }
        }

        private void DrawWindow_Influencer()
        {
            GUILayout.Space(10);

            // Builds the shared preset list on first use.
            if (personaInfluencers == null)
            {
                this.InitPersonaInfluencer();
            }

            int personaInfluencerCount = personaInfluencers.Count;
            for (int i = 0; i < personaInfluencerCount; i++)
            {
                PersonaPresetDefinition personaInfluencer = personaInfluencers[i];

                GUILayout.BeginHorizontal();
                // Flags are queried from the listing service for each preset on every draw, so the
                // labels follow the service's current state.
                PersonaElementAvailableFailureFlag failureFlag = this.personaListingService.GetRemotePersonaFailureFlags(personaInfluencer);
                GUILayout.Label($"Persona {personaInfluencer.Name} : {failureFlag.ToString()}");
                GUILayout.EndHorizontal();
            }

            if (GUILayout.Button("Refresh"))
            {
                this.playerProfileService.RefreshFromRemoteProfile();
            }
            
            // Leaves GUI.enabled on for whatever is drawn after this tab.
            GUI.enabled = true;
        }

        private void InitPersonaInfluencer()
        {
            personaInfluencers = new List<PersonaPresetDefinition>();

            var personaInfluencerDb = Framework.Databases.GetDatabase<PersonaPresetDefinition>(false);

            // The continue skips presets whose Hidden is false, so the list keeps only those with
            // Hidden set.
            foreach (PersonaPresetDefinition personaInfluencer in personaInfluencerDb)
            {
                if (!personaInfluencer.Hidden)
                {
                    continue;
                }

                personaInfluencers.Add(personaInfluencer);
            }
        }
    }
}
