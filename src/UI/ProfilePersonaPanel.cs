/*
 * Shows the profile persona editor: tabbed pages of archetype, strength and bias cards that mirror
 * the customize-persona service's CurrentCustomizableInfo. DoPostLoad waits for that service, then
 * sets up the tabs, the three card pools and the per-index card arrays. Showing the panel starts a
 * customization session and fills the cards; hiding stops the session and returns every card to
 * its pool. Card events change the persona through the service. Each change fires
 * OnPersonaItemInteraction and then rebuilds all card states from the updated info, so the cards
 * only ever display what the service reports.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using System.Collections;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public class ProfilePersonaPanel : UIShowable, ProfileScreen.IPanel
  {
    /// <summary>
    /// Raised after every archetype, strength or bias change that reached the service. It is not
    /// raised when a removal is skipped because the element is not in the persona.
    /// </summary>
    public System.Action OnPersonaItemInteraction;
    [Header("Tabs")]
    [SerializeField]
    private UIToggle[] personaTabToggles;
    [Header("Content")]
    [SerializeField]
    private UIShowable[] personaTabContents;
    [SerializeField]
    private Cyrotor.UI.Renderers.UILabel editedArchetypesCountLabel;
    [Header("Items instanciation")]
    [SerializeField]
    private ProfilePersonaPanel_ArchetypeCard archetypeCardSample;
    [SerializeField]
    private UITransform archetypeCardTable;
    [SerializeField]
    private ProfilePersonaPanel_StrengthCard strengthCardSample;
    [SerializeField]
    private UITransform strengthCardTable;
    [SerializeField]
    private ProfilePersonaPanel_BiasCard biasCardSample;
    [SerializeField]
    private UITransform biasCardTable;
    private Pool<ProfilePersonaPanel_ArchetypeCard> archetypeCardPool;
    private Pool<ProfilePersonaPanel_StrengthCard> strengthCardPool;
    private Pool<ProfilePersonaPanel_BiasCard> biasCardPool;
    /// <summary>
    /// Card slots indexed by position in the matching Available* array of the customizable info. A
    /// null slot means that position has no bound card yet. All three arrays are sized once in
    /// DoPostLoad.
    /// </summary>
    private ProfilePersonaPanel_ArchetypeCard[] archetypeCardByCategory;
    private ProfilePersonaPanel_BiasCard[] biasCardByDefinitionIndex;
    private ProfilePersonaPanel_StrengthCard[] strengthCardByDefinitionIndex;
    private ICustomizePersonaService customizePersonaService;
    /// <summary>
    /// Index into personaTabToggles of the visible tab. It stays -1 until DoPostLoad selects the
    /// first tab, or when a switched toggle is not found in the array.
    /// </summary>
    private int currentTabIndex = -1;
    /// <summary>
    /// Style tags shared with ProfilePersonaPanel_BiasCard, which adds them in its RefreshStyle.
    /// </summary>
    public static readonly StaticString NoMoreSlotTag = new StaticString("NoMoreSlot");
    public static readonly StaticString NotCompatibleTag = new StaticString("NotCompatible");

    /// <summary>
    /// Always lets the profile screen leave without prompting and supplies no save or discard
    /// actions.
    /// </summary>
    bool ProfileScreen.IPanel.RequestLeaveMenu(
      out System.Action saveCallback,
      out System.Action discardCallback)
    {
      saveCallback = (System.Action) null;
      discardCallback = (System.Action) null;
      return true;
    }

    void ProfileScreen.IPanel.Hide(bool instant) => this.Hide(instant);

    void ProfileScreen.IPanel.Show(bool instant) => this.Show(instant);

    void ProfileScreen.IPanel.UpdateVisibility(bool value, bool instant)
    {
      this.UpdateVisibility(value, instant);
    }

    public void PersonaSheet_CustomizePersonaEvent() => this.UpdatePersonaAvailableInfo();

    internal IEnumerator DoPostLoad()
    {
      // Everything below reads customizePersonaService, so nothing runs until the service is
      // bound.
      yield return Services.DoWaitForBindService<ICustomizePersonaService>(
          (System.Action<ICustomizePersonaService>) (service => this.customizePersonaService = service));
      int length = this.personaTabToggles.Length;
      for (int index = 0; index < length; ++index)
        this.personaTabToggles[index].Switch += new System.Action<IUIToggle, bool>(this.PersonaTabToggle_Switch);
      // Forcing the switch handler on toggle 0 makes the first tab the only one shown. It also
      // makes the other content pages hidden from the start.
      if (this.personaTabToggles.Length != 0)
      {
        this.currentTabIndex = 0;
        this.PersonaTabToggle_Switch((IUIToggle) this.personaTabToggles[this.currentTabIndex], true);
      }
      // The pool reservations and slot arrays take their sizes from the customizable info as it is
      // at this moment. UpdateCards later indexes the arrays by the same positions.
      CurrentCustomizableInfo customizableInfo = this.customizePersonaService.CurrentCustomizableInfo;
      // LoadXCard and UnloadXCard are handed to each pool; they hold the card event subscriptions.
      this.archetypeCardPool.Load((UIComponent) this.archetypeCardTable, this.archetypeCardSample, new System.Action<ProfilePersonaPanel_ArchetypeCard>(this.LoadArchetypeCard), new System.Action<ProfilePersonaPanel_ArchetypeCard>(this.UnloadArchetypeCard));
      this.strengthCardPool.Load((UIComponent) this.strengthCardTable, this.strengthCardSample, new System.Action<ProfilePersonaPanel_StrengthCard>(this.LoadStrengthCard), new System.Action<ProfilePersonaPanel_StrengthCard>(this.UnloadStrengthCard));
      this.biasCardPool.Load((UIComponent) this.biasCardTable, this.biasCardSample, new System.Action<ProfilePersonaPanel_BiasCard>(this.LoadBiasCard), new System.Action<ProfilePersonaPanel_BiasCard>(this.UnloadBiasCard));
      this.archetypeCardPool.ReserveItems(customizableInfo.AvailableArchetypes.Length);
      this.strengthCardPool.ReserveItems(customizableInfo.AvailableStrengths.Length);
      this.biasCardPool.ReserveItems(customizableInfo.AvailableBiases.Length);
      this.archetypeCardByCategory = new ProfilePersonaPanel_ArchetypeCard[customizableInfo.AvailableArchetypes.Length];
      this.biasCardByDefinitionIndex = new ProfilePersonaPanel_BiasCard[customizableInfo.AvailableBiases.Length];
      this.strengthCardByDefinitionIndex = new ProfilePersonaPanel_StrengthCard[customizableInfo.AvailableStrengths.Length];
    }

    /// <summary>
    /// Tear-down runs in the reverse order of DoPostLoad. Cards are released before their pools
    /// unload, tab handlers are removed, and the service reference is dropped last.
    /// </summary>
    internal void PreUnload()
    {
      this.ClearPersonaAvailableInfo();
      this.archetypeCardPool.Unload();
      this.strengthCardPool.Unload();
      this.biasCardPool.Unload();
      for (int index = 0; index < this.personaTabToggles.Length; ++index)
        this.personaTabToggles[index].Switch -= new System.Action<IUIToggle, bool>(this.PersonaTabToggle_Switch);
      this.customizePersonaService = (ICustomizePersonaService) null;
    }

    /// <summary>
    /// The session is started before the cards are filled so that CurrentCustomizableInfo already
    /// describes it. The argument 0 is passed through unchanged.
    /// </summary>
    protected override void OnBeginShow(bool instant)
    {
      base.OnBeginShow(instant);
      this.customizePersonaService.StartLocalPersonaCustomization(0);
      this.UpdatePersonaAvailableInfo();
    }

    /// <summary>
    /// Clearing the cards on hide means the next show binds fresh cards from the new session's
    /// info.
    /// </summary>
    protected override void OnBeginHide(bool instant)
    {
      base.OnBeginHide(instant);
      this.customizePersonaService.StopPersonaCustomization();
      this.ClearPersonaAvailableInfo();
    }

    /// <summary>
    /// The service exposes the info by reference, so the cards read the service's own data rather
    /// than a copy. For example, 2 non-Balanced archetypes with an ArchetypeLimit of 3 produce
    /// FormatRatio(2, 3) on the label.
    /// </summary>
    private void UpdatePersonaAvailableInfo()
    {
      ref CurrentCustomizableInfo customizableInfo = ref this.customizePersonaService.CurrentCustomizableInfo;
      int editedArchetypesCount;
      this.UpdateCards(ref customizableInfo, out editedArchetypesCount);
      this.editedArchetypesCountLabel.Text = Utils.FormatUtils.FormatRatio(editedArchetypesCount, customizableInfo.ArchetypeLimit);
    }

    /// <summary>
    /// Each of the three loops works the same way. A card is taken from the pool and bound only
    /// when its slot is empty; every card is then refreshed. Bind therefore sets the fixed texts
    /// once per show, while Refresh updates the state on every call. editedArchetypesCount counts
    /// the archetypes whose CurrentValue is not Balanced.
    /// </summary>
    private void UpdateCards(
      ref CurrentCustomizableInfo info,
      out int editedArchetypesCount)
    {
      // Only strength cards receive the strength definition database, and only when they are
      // bound.
      IDatabase<PersonaStrengthDefinition> database = Databases.GetDatabase<PersonaStrengthDefinition>(false);
      editedArchetypesCount = 0;
      int availableArchetypesCount = info.AvailableArchetypes.Length;
      for (int index = 0; index < availableArchetypesCount; ++index)
      {
        ref AvailableArchetype availableArchetype = ref info.AvailableArchetypes[index];
        ProfilePersonaPanel_ArchetypeCard card = this.archetypeCardByCategory[index];
        if ((UnityEngine.Object) card == (UnityEngine.Object) null)
        {
          card = this.archetypeCardPool.GetOrCreateItem(false);
          card.Bind(index, ref availableArchetype);
          this.archetypeCardByCategory[index] = card;
        }
        card.Refresh(ref availableArchetype);
        if (availableArchetype.CurrentValue != PersonaArchetypeValue.Balanced)
          ++editedArchetypesCount;
      }
      int availableStrengthsCount = info.AvailableStrengths.Length;
      for (int index = 0; index < availableStrengthsCount; ++index)
      {
        ref AvailableStrength availableStrength = ref info.AvailableStrengths[index];
        ProfilePersonaPanel_StrengthCard card = this.strengthCardByDefinitionIndex[index];
        if ((UnityEngine.Object) card == (UnityEngine.Object) null)
        {
          card = this.strengthCardPool.GetOrCreateItem(false);
          card.Bind(index, ref availableStrength, database);
          this.strengthCardByDefinitionIndex[index] = card;
        }
        card.Refresh(ref availableStrength);
      }
      int availableBiasesCount = info.AvailableBiases.Length;
      for (int index = 0; index < availableBiasesCount; ++index)
      {
        ref AvailableBias availableBias = ref info.AvailableBiases[index];
        ProfilePersonaPanel_BiasCard card = this.biasCardByDefinitionIndex[index];
        if ((UnityEngine.Object) card == (UnityEngine.Object) null)
        {
          card = this.biasCardPool.GetOrCreateItem(false);
          card.Bind(index, ref availableBias);
          this.biasCardByDefinitionIndex[index] = card;
        }
        card.Refresh(ref availableBias);
      }
    }

    /// <summary>
    /// The null checks let this run before DoPostLoad has allocated the arrays. Each bound card is
    /// unbound before it returns to its pool. Its slot is then nulled so that UpdateCards binds a
    /// card again next time.
    /// </summary>
    private void ClearPersonaAvailableInfo()
    {
      if (this.archetypeCardByCategory != null)
      {
        for (int index = 0; index < this.archetypeCardByCategory.Length; ++index)
        {
          ProfilePersonaPanel_ArchetypeCard card = this.archetypeCardByCategory[index];
          if (!((UnityEngine.Object) card == (UnityEngine.Object) null))
          {
            card.Unbind();
            this.archetypeCardPool.ReleaseItem(card);
            this.archetypeCardByCategory[index] = (ProfilePersonaPanel_ArchetypeCard) null;
          }
        }
      }
      if (this.strengthCardByDefinitionIndex != null)
      {
        for (int index = 0; index < this.strengthCardByDefinitionIndex.Length; ++index)
        {
          ProfilePersonaPanel_StrengthCard card = this.strengthCardByDefinitionIndex[index];
          if (!((UnityEngine.Object) card == (UnityEngine.Object) null))
          {
            card.Unbind();
            this.strengthCardPool.ReleaseItem(card);
            this.strengthCardByDefinitionIndex[index] = (ProfilePersonaPanel_StrengthCard) null;
          }
        }
      }
      if (this.biasCardByDefinitionIndex == null)
        return;
      for (int index = 0; index < this.biasCardByDefinitionIndex.Length; ++index)
      {
        ProfilePersonaPanel_BiasCard card = this.biasCardByDefinitionIndex[index];
        if (!((UnityEngine.Object) card == (UnityEngine.Object) null))
        {
          card.Unbind();
          this.biasCardPool.ReleaseItem(card);
          this.biasCardByDefinitionIndex[index] = (ProfilePersonaPanel_BiasCard) null;
        }
      }
    }

    private void LoadArchetypeCard(ProfilePersonaPanel_ArchetypeCard archetype)
    {
      archetype.OnItemChanged += new System.Action<ProfilePersonaPanel_ArchetypeCard, PersonaArchetypeValue>(this.ArchetypeList_OnItemChanged);
    }

    private void UnloadArchetypeCard(ProfilePersonaPanel_ArchetypeCard archetype)
    {
      archetype.OnItemChanged -= new System.Action<ProfilePersonaPanel_ArchetypeCard, PersonaArchetypeValue>(this.ArchetypeList_OnItemChanged);
    }

    private void LoadStrengthCard(ProfilePersonaPanel_StrengthCard strength)
    {
      strength.OnItemInteraction += new System.Action<ProfilePersonaPanel_StrengthCard, bool>(this.StrengthsList_OnItemInteraction);
    }

    private void UnloadStrengthCard(ProfilePersonaPanel_StrengthCard strength)
    {
      strength.OnItemInteraction -= new System.Action<ProfilePersonaPanel_StrengthCard, bool>(this.StrengthsList_OnItemInteraction);
    }

    private void LoadBiasCard(ProfilePersonaPanel_BiasCard bias)
    {
      bias.OnItemInteraction += new System.Action<ProfilePersonaPanel_BiasCard, bool>(this.BiasList_OnItemInteraction);
    }

    private void UnloadBiasCard(ProfilePersonaPanel_BiasCard bias)
    {
      bias.OnItemInteraction -= new System.Action<ProfilePersonaPanel_BiasCard, bool>(this.BiasList_OnItemInteraction);
    }

    /// <summary>
    /// The card only knows its position, so the archetype category is looked up in the service's
    /// current info. After the change, all cards are refreshed, because one choice can alter the
    /// failure flags of the others.
    /// </summary>
    private void ArchetypeList_OnItemChanged(
      ProfilePersonaPanel_ArchetypeCard item,
      PersonaArchetypeValue value)
    {
      PersonaArchetypeCategories personaArchetypeCategories = this.customizePersonaService.CurrentCustomizableInfo.AvailableArchetypes[item.ArchetypeIndex].Category;
      this.customizePersonaService.ChangeArchetype(personaArchetypeCategories, value);
      OnPersonaItemInteraction?.Invoke();
      this.UpdatePersonaAvailableInfo();
    }

    private void StrengthsList_OnItemInteraction(
      ProfilePersonaPanel_StrengthCard item,
      bool isSelecting)
    {
      // A selected strength is added by its element name. Removal instead needs its position in
      // the persona, IndexInPersona. A negative IndexInPersona means the strength is not in the
      // persona; in that case only a warning is logged and nothing is notified or refreshed.
      ref AvailableStrength availableStrength = ref this.customizePersonaService.CurrentCustomizableInfo.AvailableStrengths[item.StrengthIndex];
      if (isSelecting)
        this.customizePersonaService.AddStrength(availableStrength.ElementName);
      else if (availableStrength.IndexInPersona > -1)
      {
        this.customizePersonaService.RemoveStrengthAt(availableStrength.IndexInPersona);
      }
      else
      {
        Diagnostics.LogWarning("Strength Index not found in current persona");
        return;
      }
      OnPersonaItemInteraction?.Invoke();
      this.UpdatePersonaAvailableInfo();
    }

    private void BiasList_OnItemInteraction(
      ProfilePersonaPanel_BiasCard item,
      bool isSelecting)
    {
      // Follows the same rules as the strength handler: add by element name, remove by
      // IndexInPersona, and log and stop when the index is negative.
      ref AvailableBias availableBias = ref this.customizePersonaService.CurrentCustomizableInfo.AvailableBiases[item.BiasIndex];
      if (isSelecting)
        this.customizePersonaService.AddBias(availableBias.ElementName);
      else if (availableBias.IndexInPersona > -1)
      {
        this.customizePersonaService.RemoveBiasAt(availableBias.IndexInPersona);
      }
      else
      {
        Diagnostics.LogWarning("Bias Index not found in current persona");
        return;
      }
      OnPersonaItemInteraction?.Invoke();
      this.UpdatePersonaAvailableInfo();
    }

    /// <summary>
    /// Whichever toggle switched, on or off, becomes the only active tab. Its content page is shown
    /// and every other page is hidden. personaTabContents must have at least as many entries as
    /// personaTabToggles. A toggle that is not in the array gives index -1, which turns every tab
    /// off.
    /// </summary>
    private void PersonaTabToggle_Switch(IUIToggle toggle, bool state)
    {
      this.currentTabIndex = Array.IndexOf<IUIToggle>(this.personaTabToggles, toggle);
      int length = this.personaTabToggles.Length;
      for (int index = 0; index < length; ++index)
      {
        bool isCurrentTab = index == this.currentTabIndex;
        this.personaTabToggles[index].State = isCurrentTab;
        this.personaTabContents[index].UpdateVisibility(isCurrentTab, false);
      }
    }
  }
}
