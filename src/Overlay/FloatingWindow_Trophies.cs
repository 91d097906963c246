/*
 * Debug window that lists every trophy definition with the element name of its achievement
 * reference. The list appears once the trophy service exists, the player profile is connected and
 * the runtime is in its in-game state. Each draw picks one of four views by checking these
 * conditions in that order, all inside one vertical client-area block.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.Runtime;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay;

public class FloatingWindow_Trophies : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
{
    private ITrophyService trophyService;

    private IChestService chestService;

    private IPlayerProfileService playerProfileService;

    private IRuntimeService runtimeService;

    private Vector2 scrollViewPosition;

    /// <summary>
    /// Loaded from the trophy database in the same Layout pass that resolves the services.
    /// </summary>
    private TrophyDefinition[] trophies;

    protected override void OnDrawWindowClientArea(int instanceId)
    {
        if (!base.IsVisible)
        {
            return;
        }

        GUI.color = Color.white;
        GUI.backgroundColor = Color.white;
        GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(expand: true));
        if (this.trophyService == null)
        {
            DrawWindow_NoService();
        }
        else if (this.playerProfileService.ConnectionStatus != PlayerProfileConnectionStatus.Connected)
        {
            DrawWindow_NeedConection();
        }
        else if (this.runtimeService.Runtime != null && this.runtimeService.Runtime.HasBeenLoaded && this.runtimeService.Runtime.FiniteStateMachine.CurrentState != null && this.runtimeService.Runtime.FiniteStateMachine.CurrentState.GetType() == typeof(RuntimeState_InGame))
        {
            DrawWindow_DroppableChestList();
        }
        else
        {
            DrawWindow_NoRuntime();
        }

        GUILayout.EndVertical();
    }

    private void DrawWindow_NeedConection()
    {
        GUILayout.Label("You need to be connected to the G2G");
    }

    private void DrawWindow_DroppableChestList()
    {
        // Fixed 400-pixel-high scroll area; scrollViewPosition keeps the offset between draws.
        this.scrollViewPosition = GUILayout.BeginScrollView(this.scrollViewPosition, GUILayout.Height(400f));
        foreach (TrophyDefinition trophyDefinition in this.trophies)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label($"{trophyDefinition.Name}: {trophyDefinition.AchievementReference.ElementName} ");
            GUILayout.EndHorizontal();
        }

        GUILayout.EndScrollView();
    }

    private void DrawWindow_NoService()
    {
        GUILayout.Label("Waiting for the services...");
        // Services and trophy data are fetched only on Layout events. Until the trophy service
        // resolves, this view is shown again on each draw.
        if (Event.current.type == EventType.Layout)
        {
            this.trophyService = Services.GetService<ITrophyService>();
            this.runtimeService = Services.GetService<IRuntimeService>();
            this.playerProfileService = Services.GetService<IPlayerProfileService>();
            this.trophies = Databases.GetDatabase<TrophyDefinition>(false).GetValues();
        }
    }

    private void DrawWindow_NoRuntime()
    {
        GUILayout.Label("Waiting for the runtime...");
    }
}
