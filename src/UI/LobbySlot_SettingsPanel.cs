/*
 * Runs the settings panel for one lobby slot. There the player picks an empire symbol, banner
 * ornament, color and faction, plus a persona when the slot is computer-controlled, and a preview
 * area shows the result. Bind reads the slot and fills each tab with items taken from pools that
 * Load prepared. Unbind gives those items back. A pick never writes to the slot: it updates the
 * local preview at once and sends an encoded chat query to the session, and Refresh later reads
 * the slot again to mark selection and availability. PostLoad must run before Bind, because Bind
 * and the show handler use lobbyScreen and the services PostLoad fetches.
 */
using Cyrotor.Framework.Localization;
using Cyrotor.Graphics.Audio;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Audio;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.DigitalDistribution;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.Terrain.Avatar;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Components;
using Cyrotor.UI.Extensions;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Texts;
using Cyrotor.UI.Windows;
using Cyrotor.Wwise.MercuryEvent;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using AvatarSummary = Cyrotor.Mercury.Avatar.AvatarSummary;

namespace Cyrotor.Mercury.UI
{
/// <summary>
/// Every tab follows one pattern. Its pool is loaded and unloaded with the panel, its items are
/// bound and unbound with the slot, and its Refresh method updates selection and availability flags
/// on the existing items without rebuilding them.
/// </summary>
public class LobbySlot_SettingsPanel : UIPanel
{
    /// <summary>
    /// A color is free when no other slot holds it. Only the first other slot that holds the same
    /// color decides. The color is free if that slot has no assigned user, or if the local member
    /// owns that slot while this slot has no user. For example, if slot 2 holds color 5 with no
    /// user, this slot may take color 5.
    /// </summary>
    private bool CanPickUpColor(int colorIndex)
    {
        foreach (SessionSlot s in session.Slots)
        {
            if (s == sessionSlot)
                continue;
            else if (s.ColorIndex == colorIndex)
                return s.AssignedUser == null || (s.AssignedUser == session.LocalMember && sessionSlot.AssignedUser == null);
        }
        return true;
    }

    #region Color Tab

    [HeaderAttribute("Symbol Tab")]
    [SerializeField]
    private UITransform colorTabContent;

    [SerializeField]
    private UITable2D colorTable;
    [SerializeField]
    private LobbySlot_SettingsPanel_ColorItem colorSample;

    private LobbySlot_SettingsPanel_ColorItem selectedColorItem;
    /// <summary>
    /// Table position of the slot's current color. It starts at -1 and only BindColorTab sets it,
    /// when an item matches the slot's color. OnBeginShow reads it to color the preview background.
    /// </summary>
    private int selectedColorIndex = -1;
    /// <summary>
    /// Bound items in table order, so Data[i] is the item for colorIndexes[i].
    /// </summary>
    private PerformanceList<LobbySlot_SettingsPanel_ColorItem> colorItems;
    private Pool<LobbySlot_SettingsPanel_ColorItem> colorItemsPool;    

    private void LoadColorTab()
    {
        colorItemsPool.Load(colorTable, colorSample);
    }

    private void UnloadColorTable()
    {
        colorItemsPool.Unload();
    }
    /// <summary>
    /// Takes one pooled item for each index, in order, so an item's place in colorItems equals its
    /// place in colorIndexes. ColorItem_Selected and RefreshColorTab look items up by that
    /// position. Each item gains a Selected handler here, which UnbindColorTab removes.
    /// </summary>
    private void BindColorTab(int[] colorIndexes)
    {
        int colorIndexCount = colorIndexes.Length;
        for (int i = 0; i < colorIndexCount; i++)
        {
            LobbySlot_SettingsPanel_ColorItem colorItem = colorItemsPool.GetOrCreateItem();
            int colorIndex = colorIndexes[i];
            bool canPickUpColor = CanPickUpColor(colorIndex);
            PaletteColor empireColor = lobbyScreen.EmpireColors[colorIndex];
            bool isSelected = sessionSlot.ColorIndex == colorIndex;
            colorItem.Bind(empireColor, i, isSelected, canPickUpColor);
            colorItem.Selected += ColorItem_Selected;
            colorItems.Add(colorItem);
            if (isSelected)
            {
                selectedColorItem = colorItem;
                selectedColorIndex = i;
            }
        }
    }
    /// <summary>
    /// The Selected handler is removed before the item goes back to the pool. Without that, the
    /// next BindColorTab would add the handler a second time and one click would fire it twice.
    /// </summary>
    private void UnbindColorTab()
    {
        int colorItemsCount = colorItems.Count;
        for (int i = 0; i < colorItemsCount; i++)
        {
            LobbySlot_SettingsPanel_ColorItem colorItem = colorItems.Data[i];
            colorItem.Selected -= ColorItem_Selected;
            colorItem.Unbind();
            colorItemsPool.ReleaseItem(colorItem);
        }
        colorItems.Clear();
    }
    /// <summary>
    /// Updates the existing items in place. It expects colorItems to hold at least as many items as
    /// colorIndexes, which holds while the palette size stays the same as it was at BindColorTab.
    /// </summary>
    private void RefreshColorTab(int[] colorIndexes)
    {
        int colorIndexCount = colorIndexes.Length;
        for (int i = 0; i < colorIndexCount; i++)
        {
            LobbySlot_SettingsPanel_ColorItem colorItem = colorItems.Data[i];
            int colorIndex = colorIndexes[i];
            bool canPickUpColor = CanPickUpColor(colorIndex);
            PaletteColor empireColor = lobbyScreen.EmpireColors[colorIndex];
            bool isSelected = sessionSlot.ColorIndex == colorIndex;
            colorItem.Refresh(isSelected, canPickUpColor);
        }
    }

    /// <summary>
    /// GetAllColorIndexes returns 0..n-1, so a table position is also a palette index. That is why
    /// index is compared with sessionSlot.ColorIndex and sent as the color. Picking the slot's
    /// current color does nothing. Otherwise the preview background changes at once and QueryColor
    /// asks for the change; this method does not touch sessionSlot itself.
    /// </summary>
    private void ColorItem_Selected(int index)
    {
        if (index != sessionSlot.ColorIndex)
        {
            selectedColorItem?.Unselect();
            selectedColorItem = colorItems.Data[index];
            int colorIndex = GetAllColorIndexes()[index];
            PaletteColor colorItemSelectedPaletteColor = lobbyScreen.EmpireColors[colorIndex];
            SetColoredBackground(colorItemSelectedPaletteColor);
            string chatMessage = ChatEncoding.QueryColor.Encode(sessionSlot.Index, index);
            session.SendChatMessage(chatMessage);
        }
    }

    #endregion
    #region Persona Tab

    [HeaderAttribute("Persona Tab")]
    [SerializeField]
    private UITransform personaTabContent;    
    
    [SerializeField]
    private UITable2D personaTable;
    
    [SerializeField]
    private LobbySlot_SettingsPanel_PersonaItem personaSample;

    private LobbySlot_SettingsPanel_PersonaItem selectedPersonaItem;
    /// <summary>
    /// Bound persona items, in the same order as the persona array given to BindPersonaTab.
    /// </summary>
    private PerformanceList<LobbySlot_SettingsPanel_PersonaItem> personaItems;
    private Pool<LobbySlot_SettingsPanel_PersonaItem> personaItemsPool;

    public void LoadPersonaTable()
    {
        personaItemsPool.Load(personaTable, personaSample);
    }

    public void UnloadPersonaTable()
    {
        personaItemsPool.Unload();
    }

    /// <summary>
    /// The slot's persona is found by domain and unique identifier. The matching item is marked
    /// selected and also fills the preview through SetPersona, so right after Bind the preview
    /// shows the slot's persona. If the lookup returns an index outside 0..count-1, no item is
    /// marked and the preview is not filled from this method.
    /// </summary>
    public void BindPersonaTab(AvailablePersona[] availablePersonas)
    {
        int availablePersonaCount = availablePersonas.Length;
        int selectedAvailablePersonaIndex = lobbyScreen.GetIndexOfAvailablePersona(sessionSlot.PersonaSummary.Key.Domain, sessionSlot.PersonaSummary.Key.UniqueIdentifier);
        for (int i = 0; i < availablePersonaCount; i++)
        {
            LobbySlot_SettingsPanel_PersonaItem personaItem = personaItemsPool.GetOrCreateItem();
            AvailablePersona availablePersona = availablePersonas[i];
            // Availability is decided by LobbyScreen.CanPickUpPersona against the whole session.
            bool canPickUpPersona = LobbyScreen.CanPickUpPersona(ref availablePersona, session);
            bool isSelected = i == selectedAvailablePersonaIndex;
            personaItem.Bind(ref availablePersona, ref availablePersona.PersonaSummary.AvatarSummary, isSelected, canPickUpPersona);
            personaItem.Selected += PersonaItem_Selected;
            personaItems.Add(personaItem);
            if (isSelected)
            {
                selectedPersonaItem = personaItem;
                SetPersona(availablePersona);
            }
        }
    }

    /// <summary>
    /// Mirrors BindPersonaTab: the handler is removed before the item returns to the pool, so a
    /// later bind does not subscribe it twice.
    /// </summary>
    public void UnbindPersonaTab()
    {
        int personaItemsCount = personaItems.Count;
        for (int i = 0; i < personaItemsCount; i++)
        {
            LobbySlot_SettingsPanel_PersonaItem personaItem = personaItems.Data[i];
            personaItem.Selected -= PersonaItem_Selected;
            personaItem.Unbind();
            personaItemsPool.ReleaseItem(personaItem);
        }
        personaItems.Clear();
        ornamentsDropList.Unbind();
    }
    
    /// <summary>
    /// The loop runs to personaItems.Count rather than the array length. That lets
    /// RefreshSelectedTab pass the list's Data array, which may have extra trailing capacity. The
    /// array must still hold the personas at the positions used when the items were bound.
    /// </summary>
    public void RefreshPersonaTab(AvailablePersona[] availablePersonas)
    {
        int personaItemsCount = personaItems.Count;
        int selectedAvailablePersonaIndex = lobbyScreen.GetIndexOfAvailablePersona(sessionSlot.PersonaSummary.Key.Domain, sessionSlot.PersonaSummary.Key.UniqueIdentifier);
        for (int i = 0; i < personaItemsCount; i++)
        {
            LobbySlot_SettingsPanel_PersonaItem personaItem = personaItems.Data[i];
            bool canPickUpPersona = LobbyScreen.CanPickUpPersona(ref availablePersonas[i], session);
            bool isSelected = i == selectedAvailablePersonaIndex;
            if (personaItem != null)
                personaItem.Refresh(isSelected, canPickUpPersona);
        }
    }

    /// <summary>
    /// Picking the item that is already selected does nothing. A different item updates the preview
    /// at once. A query is sent only when that persona's key, domain plus unique identifier,
    /// differs from the slot's. So picking back the slot's own persona restores the preview without
    /// sending a message.
    /// </summary>
    private void PersonaItem_Selected(LobbySlot_SettingsPanel_PersonaItem personaItem, AvailablePersona availablePersona)
    {
        if (selectedPersonaItem != personaItem)
        {
            selectedPersonaItem?.Unselect();
            selectedPersonaItem = personaItem;
            SetPersona(availablePersona);
            if (availablePersona.PersonaSummary.Key.Domain != sessionSlot.PersonaSummary.Key.Domain || availablePersona.PersonaSummary.Key.UniqueIdentifier != sessionSlot.PersonaSummary.Key.UniqueIdentifier)
            {
                string chatMessage = ChatEncoding.QueryPersona.Encode(sessionSlot.Index, ref availablePersona.PersonaSummary);
                session.SendChatMessage(chatMessage);
            }
        }
    }
    #endregion

    #region Preview Tab

    [HeaderAttribute("General Preview")]
    [SerializeField]
    private UISquircleImage coloredBackground;
    
    [SerializeField]
    private UIImage empireSymbolImage;

    [SerializeField]
    private UIImage portrait;

    [SerializeField]
    private UIShowable portraitShowable;

    [SerializeField]
    private UIShowable loadingAvatarShowable;

    [SerializeField]
    private UIImage ornement;

    [Space]
    [HeaderAttribute("Persona Preview")]
    [SerializeField]
    private UITransform personaPreview;

    [SerializeField]
    private UILabel personaName;

    [SerializeField]
    private UILabel personaDifficulty;

    [SerializeField]
    private UITable1D archetypesTable;

    [SerializeField]
    private LobbySlot_SettingsPanel_ArchetypeItem archetypeSample;

    [SerializeField]
    private UITable1D strengthOrBiasesTable;

    [SerializeField]
    private LobbySlot_SettingsPanel_StrengthOrBiasItem strengthOrBiasesSample;

    private Pool<LobbySlot_SettingsPanel_ArchetypeItem> archetypesPool;
    private PerformanceList<LobbySlot_SettingsPanel_ArchetypeItem> archetypesItems;
    private Pool<LobbySlot_SettingsPanel_StrengthOrBiasItem> strengthOrBiasesPool;
    private PerformanceList<LobbySlot_SettingsPanel_StrengthOrBiasItem> strengthOrBiasesItems;
    /// <summary>
    /// Fetched in PostLoad and cleared in PreUnload. SetPortrait and FetchAvatarTexture need it.
    /// </summary>
    private IAvatarPictureService avatarPictureService;

    private AvatarSummary avatarSummary;

    /// <summary>
    /// True while the last portrait request is not ready yet. SpecificUpdate keeps polling
    /// FetchAvatarTexture until it returns true.
    /// </summary>
    private bool waitingForPictureRequest;

    private AvatarPictureRequest avatarPictureRequest;

    /// <summary>
    /// Working lists that GetArchetypes, GetBiases and GetStrengths fill and the Bind methods read.
    /// Each is cleared at the start of its Get method, so it only ever holds the current persona.
    /// </summary>
    private PerformanceList<Cyrotor.Mercury.Data.AI.Archetype> archetypes;

    private PerformanceList<Cyrotor.Mercury.Data.AI.Bias> biases;

    private PerformanceList<PersonaStrengthDefinition> strengths;

    /// <summary>
    /// Static, so every instance shares it. BindFactionItem clears it before building each tooltip.
    /// </summary>
    private static StringBuilder stringBuilder = new StringBuilder();

    [SerializeField]
    private UITexture biasTexture = UITexture.None;
    [SerializeField]
    private UITexture strengthTexture = UITexture.None;

    /// <summary>
    /// Both preview pools must be loaded before SetPersona binds archetype and strength or bias
    /// rows.
    /// </summary>
    public void LoadPreviewTablesAndPools()
    {
        strengthOrBiasesPool.Load(strengthOrBiasesTable, strengthOrBiasesSample);
        archetypesPool.Load(archetypesTable, archetypeSample);
    }

    public void UnloadPreviewTablesAndPools()
    {
        archetypesPool.Unload();
        strengthOrBiasesPool.Unload();
    }

    /// <summary>
    /// Builds a two-key gradient. Both color keys use the palette's primary color and alpha runs
    /// from 0 to 1, so only opacity changes along the line. A new gradient is assigned on every
    /// call.
    /// </summary>
    public void SetColoredBackground(PaletteColor paletteColor)
    {
        Color actualPrimaryColor = paletteColor.PrimaryColor;
        UIGradient backgroundGradient = new UIGradient();
        backgroundGradient.Orientation = UIGradient.OrientationMode.GradientLineAngle;
        backgroundGradient.LineAngle = 4.712389f;
        backgroundGradient.AlphaKeys = new GradientAlphaKey[2]
        {
            new GradientAlphaKey(0f, 0f),
            new GradientAlphaKey(1f, 1f)
        };
        backgroundGradient.ColorKeys = new GradientColorKey[2]
        {
            new GradientColorKey(actualPrimaryColor, 0f),
            new GradientColorKey(actualPrimaryColor, 1f)
        };
        coloredBackground.Gradient = backgroundGradient;
    }

    /// <summary>
    /// Stores the summary, gets or creates a picture request, and tries to read it once. If the
    /// picture is ready it is shown now. If not, waitingForPictureRequest makes SpecificUpdate keep
    /// polling while the loading indicator shows. Each call replaces avatarPictureRequest, so
    /// polling always follows the latest request.
    /// </summary>
    public void SetPortrait(ref AvatarSummary avatarSummary)
    {
        this.avatarSummary = avatarSummary;
        avatarPictureRequest = avatarPictureService.GetOrCreateLobbySlotAvatarPictureRequest(ref avatarSummary);
        UITexture texture = UITexture.None;
        bool isPictureReady = avatarPictureService.TryGetLobbySlotAvatarPicture(avatarPictureRequest, out texture);
        portrait.Texture = texture;
        waitingForPictureRequest = !isPictureReady;
        portraitShowable.UpdateVisibility(isPictureReady, instant: false);
        loadingAvatarShowable.UpdateVisibility(!isPictureReady, instant: false);
    }

    public void SetEmpireSymbol(EmpireSymbolDefinition empireSymbolDefinition)
    {
        empireSymbolImage.Texture = empireSymbolDefinition.Texture;
    }

    public void SetOrnaments(BannerOrnamentDefinition bannerOrnementDefinition)
    {
        ornement.Texture = bannerOrnementDefinition.CircleTexture;
    }
    /// <summary>
    /// The three lists are gathered first, because biases and strengths return qualities that add
    /// up to the difficulty; archetypes add nothing. Portrait, name and difficulty follow. The rows
    /// are rebuilt last, and the previous persona's rows are released before the new ones are
    /// bound. For example, biases worth 2 and 1 plus a strength worth 3 give a totalQuality of 6.
    /// </summary>
    public void SetPersona(AvailablePersona selectedPersona)
    {
        ref PersonaContent personaContent = ref selectedPersona.PersonaSummary.PersonaContent;
        int totalQuality = 0;
        GetArchetypes(ref personaContent);
        totalQuality += GetBiases(ref personaContent);
        totalQuality += GetStrengths(ref personaContent);
        RefreshPortrait(ref selectedPersona.PersonaSummary.AvatarSummary);
        personaName.Text = personaContent.Name.ToString();
        RefreshDifficulty(totalQuality);
        UnbindArchetypes();
        BindArchetypes();
        UnbindStrengthsAndBiases();
        BindtrengthsAndBiases();
    }
    private void RefreshPortrait(ref AvatarSummary avatarSummary)
    {
        SetPortrait(ref avatarSummary);
    }
    /// <summary>
    /// Entry i of ArchetypeValues is tied to bits 2i and 2i+1. A value of 1 adds nothing, 0 sets
    /// bit 2i, and any other value sets bit 2i+1. Each single-bit result is cast to Archetype. For
    /// example, values {1, 0, 2} skip i=0, add 1&lt;&lt;2 = 4 for i=1, and add 1&lt;&lt;5 = 32 for
    /// i=2. A null array gives an empty list.
    /// </summary>
    private void GetArchetypes(ref PersonaContent personaContent)
    {
        archetypes.Clear();
        int archetypeValueCount = personaContent.ArchetypeValues?.Length ?? 0;
        for (int i = 0; i < archetypeValueCount; i++)
        {
            if (personaContent.ArchetypeValues[i] != 1)
            {
                int archetypeBits;
                if (personaContent.ArchetypeValues[i] == 0)
                {
                    archetypeBits = 1 << i * 2;
                }
                else
                {
                    archetypeBits = 1 << i * 2 + 1;
                }
                archetypes.Add((Mercury.Data.AI.Archetype)archetypeBits);
            }
        }
    }
    /// <summary>
    /// Reads BiasCount entries of Biases. Any id the persona database cannot resolve is skipped and
    /// adds no quality. Returns the sum of BiasQuality over the biases that were found.
    /// </summary>
    private int GetBiases(ref PersonaContent personaContent)
    {
        biases.Clear();
        int totalBiasQuality = 0;
        int biasCount = personaContent.BiasCount;
        for (int i = 0; i < biasCount; i++)
        {
            if (personaDatabaseService.TryGet(personaContent.Biases[i], out PersonaBiasDefinition element))
            {
                biases.Add(element.Bias);
                totalBiasQuality += element.BiasQuality;
            }
        }
        return totalBiasQuality;
    }
    /// <summary>
    /// Works the same way as GetBiases for strengths. It keeps the whole definition because
    /// BindtrengthsAndBiases needs its Name for the UI mapper and label.
    /// </summary>
    private int GetStrengths(ref PersonaContent personaContent)
    {
        strengths.Clear();
        int totalStrengthQuality = 0;
        int strengthCount = personaContent.StrengthCount;
        for (int i = 0; i < strengthCount; i++)
        {
            if (personaDatabaseService.TryGet(personaContent.Strengths[i], out PersonaStrengthDefinition element))
            {
                strengths.Add(element);
                totalStrengthQuality += element.StrengthQuality;
            }
        }
        return totalStrengthQuality;
    }
    /// <summary>
    /// Turns the summed quality into a difficulty level through the player profile helper. The
    /// label's color and title come from that level's enum UI mapper. Without a mapper the label is
    /// white and shows an error text naming the level.
    /// </summary>
    private void RefreshDifficulty(int personaDifficulty)
    {
        PersonaDifficultyLevel personaDifficultyLevel = Mercury.UI.Helpers.OutgameUtils.PlayerProfile.GetPersonaDifficultyLevel(personaDifficulty);
        UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(personaDifficultyLevel);
        this.personaDifficulty.Color = ((enumUIMapper != null) ? enumUIMapper.Color : Color.white);
        UILabel difficultyLabel = this.personaDifficulty;
        string difficultyTitle = ((enumUIMapper != null) ? enumUIMapper.Title : null);
        if (difficultyTitle == null)
        {
            difficultyTitle = Utils.TextUtils.ErrorText("Missing UIMapper " + personaDifficultyLevel.ToString());
        }
        difficultyLabel.Text = difficultyTitle;
    }
    /// <summary>
    /// Binds one pooled row per collected archetype, passing its UI mapper and its enum name.
    /// Callers release the previous rows first.
    /// </summary>
    private void BindArchetypes()
    {
        for (int i = 0; i < archetypes.Count; i++)
        {
            LobbySlot_SettingsPanel_ArchetypeItem archetypeItem = archetypesPool.GetOrCreateItem();
            Cyrotor.Mercury.Data.AI.Archetype archetype = archetypes.Data[i];
            archetypeItem.Bind(Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(archetype), archetype.ToString());
            archetypesItems.Add(archetypeItem);
        }
    }
    /// <summary>
    /// Bias rows come first, then strength rows, in one shared pool and list. Biases get their
    /// mapper from the enum and use biasTexture. Strengths get theirs from the definition's Name
    /// and use strengthTexture.
    /// </summary>
    private void BindtrengthsAndBiases()
    {
        for (int i = 0; i < biases.Count; i++)
        {
            LobbySlot_SettingsPanel_StrengthOrBiasItem biasItem = strengthOrBiasesPool.GetOrCreateItem();
            Cyrotor.Mercury.Data.AI.Bias bias = biases.Data[i];
            biasItem.Bind(Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(bias), bias.ToString(), biasTexture);
            strengthOrBiasesItems.Add(biasItem);
        }
        for (int j = 0; j < strengths.Count; j++)
        {
            LobbySlot_SettingsPanel_StrengthOrBiasItem strengthItem = strengthOrBiasesPool.GetOrCreateItem();
            PersonaStrengthDefinition personaStrengthDefinition = strengths.Data[j];
            strengthItem.Bind(Utils.DataUtils.GetUIMapper(personaStrengthDefinition.Name), personaStrengthDefinition.Name.ToString(), strengthTexture);
            strengthOrBiasesItems.Add(strengthItem);
        }
    }
    /// <summary>
    /// Returns every row to the pool and clears the list, so the next bind starts empty. SetPersona
    /// calls it before rebinding, and Unbind calls it for computer slots.
    /// </summary>
    private void UnbindStrengthsAndBiases()
    {
        int itemCount = strengthOrBiasesItems.Count;
        for (int i = 0; i < itemCount; i++)
        {
            LobbySlot_SettingsPanel_StrengthOrBiasItem strengthOrBiasItem = strengthOrBiasesItems.Data[i];
            strengthOrBiasItem.Unbind();
            strengthOrBiasesPool.ReleaseItem(strengthOrBiasItem);
        }
        strengthOrBiasesItems.Clear();
    }
    /// <summary>
    /// Same as UnbindStrengthsAndBiases, for the archetype rows.
    /// </summary>
    private void UnbindArchetypes()
    {
        int itemCount = archetypesItems.Count;
        for (int i = 0; i < itemCount; i++)
        {
            LobbySlot_SettingsPanel_ArchetypeItem archetypeItem = archetypesItems.Data[i];
            archetypeItem.Unbind();
            archetypesPool.ReleaseItem(archetypeItem);
        }
        archetypesItems.Clear();
    }
    #endregion

    #region Symbol Tab

    [HeaderAttribute("Symbol Tab")]
    [SerializeField]
    private UIDropList ornamentsDropList;

    [SerializeField]
    private UITransform symbolTabContent;

    [SerializeField]
    private UITable2D symbolTable;

    [SerializeField]
    private LobbySlot_SettingsPanel_SymbolItem symbolSample;

    private LobbySlot_SettingsPanel_SymbolItem selectedSymbolItem;

    private BannerOrnamentDefinition selectedBannerOrnamentDefinition;

    private PerformanceList<LobbySlot_SettingsPanel_SymbolItem> symbolItems;
    private Pool<LobbySlot_SettingsPanel_SymbolItem> symbolItemsPool;
    private IDownloadableContentService downloadableContentService;

    /// <summary>
    /// The drop list gets BindOrnement as its row binder, and its selection change is routed to
    /// OrnementsDropList_SelectionChange.
    /// </summary>
    private void LoadSymbolTab()
    {
        symbolItemsPool.Load(symbolTable, symbolSample);
        ornamentsDropList.Configure(BindOrnement);
        ornamentsDropList.SelectionChange += OrnementsDropList_SelectionChange;
    }

    private void UnloadSymbolTab()
    {
        symbolItemsPool.Unload();
    }

    private void PostLoadSymbolTab()
    {
        downloadableContentService = Cyrotor.Framework.Services.GetService<IDownloadableContentService>();
    }

    private void PreUnloadSymbolTab()
    {
        downloadableContentService = null;
    }

    /// <summary>
    /// The ornament index comes from the slot's ornament name. If that name is not in the lobby's
    /// list (-1), the default ornament's name is looked up instead. The drop list is then bound and
    /// set to that index. After that, one symbol item is bound per available symbol, in list order.
    /// </summary>
    private void BindSymbolTab(List<EmpireSymbolDefinition> availableEmpireSymbols)
    {
        int index = GetIndexOfBannerOrnament(sessionSlot.BannerOrnament);
        if (index == -1)
            index = GetIndexOfBannerOrnament(BannerOrnamentDefinition.DefaultBannerOrnamentName);
        ornamentsDropList.Bind(lobbyScreen.AvailableBannerOrnaments);
        ornamentsDropList.SelectIndex(index, true, true);
        int empireSymbolCount = availableEmpireSymbols.Count;
        for (int i = 0; i < empireSymbolCount; i++)
        {
            LobbySlot_SettingsPanel_SymbolItem empireSymbolItem = symbolItemsPool.GetOrCreateItem();
            EmpireSymbolDefinition empireSymbolDefinition = availableEmpireSymbols[i];
            bool canPickUpSymbol = CanPickUpSymbol(empireSymbolDefinition.Name);
            // Symbols are matched by name, not by position.
            bool isSelected = sessionSlot.EmpireSymbol == empireSymbolDefinition.Name;
            empireSymbolItem.Bind(empireSymbolDefinition, i, isSelected, canPickUpSymbol);
            empireSymbolItem.Selected += SymbolItem_Selected;
            symbolItems.Add(empireSymbolItem);
            if (isSelected)
            {
                selectedSymbolItem = empireSymbolItem;
            }
        }
    }

    /// <summary>
    /// Mirrors BindSymbolTab. Handlers come off before items return to the pool, and the ornament
    /// drop list is unbound as well.
    /// </summary>
    private void UnbindSymbolTab()
    {
        int symbolItemsCount = symbolItems.Count;
        for (int i = 0; i < symbolItemsCount; i++)
        {
            LobbySlot_SettingsPanel_SymbolItem symbolItem = symbolItems.Data[i];
            symbolItem.Selected -= SymbolItem_Selected;
            symbolItem.Unbind();
            symbolItemsPool.ReleaseItem(symbolItem);
        }
        symbolItems.Clear();
        ornamentsDropList.Unbind();
    }

    /// <summary>
    /// Works out the ornament index the same way BindSymbolTab does. It refreshes and reselects the
    /// drop list, locks it for multiplayer saves, and updates the ornament preview. Symbol items
    /// are then updated in place, which expects symbolItems to line up with availableEmpireSymbols
    /// as they were bound.
    /// </summary>
    private void RefreshSymbolTab(List<EmpireSymbolDefinition> availableEmpireSymbols)
    {
        int index = GetIndexOfBannerOrnament(sessionSlot.BannerOrnament);
        if (index == -1)
            index = GetIndexOfBannerOrnament(BannerOrnamentDefinition.DefaultBannerOrnamentName);
        ornamentsDropList.RefreshItems();
        ornamentsDropList.SelectIndex(index, true, false);
        ornamentsDropList.UITransform.InteractiveSelf = !lobbyScreen.IsMultiplayerSave;
        SetOrnaments(lobbyScreen.AvailableBannerOrnaments[index]);
        int availableEmpireSymbolCount = availableEmpireSymbols.Count;
        for (int i = 0; i < availableEmpireSymbolCount; i++)
        {
            LobbySlot_SettingsPanel_SymbolItem symbolItem = symbolItems.Data[i];
            EmpireSymbolDefinition empireSymbolDefinition = availableEmpireSymbols[i];
            bool canPickUpSymbol = CanPickUpSymbol(empireSymbolDefinition.Name);
            bool isSelected = sessionSlot.EmpireSymbol == empireSymbolDefinition.Name;
            symbolItem.Refresh(isSelected, canPickUpSymbol);
        }
    }
    /// <summary>
    /// Same rule as CanPickUpColor, applied to the empire symbol name: the first other slot holding
    /// it decides.
    /// </summary>
    private bool CanPickUpSymbol(StaticString empireSymbol)
    {
        foreach (SessionSlot s in session.Slots)
        {
            if (s == sessionSlot)
                continue;
            else if (s.EmpireSymbol == empireSymbol)
                return s.AssignedUser == null || (s.AssignedUser == session.LocalMember && sessionSlot.AssignedUser == null);
        }
        return true;
    }
    /// <summary>
    /// Row binder for the ornament drop list. Each entry is a BannerOrnamentDefinition, and its row
    /// shows PreviewTexture, while the preview area uses CircleTexture through SetOrnaments.
    /// </summary>
    private void BindOrnement(UITransform item, object entry)
    {
        DropListItemImage ornamentItem = item.GetComponent<DropListItemImage>();
        BannerOrnamentDefinition bannerOrnamentDefinition = (BannerOrnamentDefinition)entry;
        ornamentItem.Image.Texture = bannerOrnamentDefinition.PreviewTexture;
    }
    /// <summary>
    /// The parameter has the same name as the field, so this. marks the field. Choosing the slot's
    /// current symbol does nothing. Otherwise the preview updates at once and QueryEmpireSymbol
    /// sends the symbol's name.
    /// </summary>
    private void SymbolItem_Selected(LobbySlot_SettingsPanel_SymbolItem selectedSymbolItem, EmpireSymbolDefinition selectedSymbolDefinition)
    {
        if (selectedSymbolDefinition.Name != sessionSlot.EmpireSymbol)
        {
            this.selectedSymbolItem?.Unselect();
            this.selectedSymbolItem = selectedSymbolItem;
            SetEmpireSymbol(selectedSymbolDefinition);
            string value = selectedSymbolDefinition.Name.ToString();
            string chatMessage = ChatEncoding.QueryEmpireSymbol.Encode(sessionSlot.Index, value);
            session.SendChatMessage(chatMessage);
        }
    }

    /// <summary>
    /// On a new ornament, the preview updates, QueryBannerOrnament sends its name, and the name is
    /// also stored in the application registry under Registers.SlotBannerOrnament formatted with
    /// the slot index.
    /// </summary>
    private void OrnementsDropList_SelectionChange(IUIDropList droplist, int index)
    {
        BannerOrnamentDefinition newBannerOrnamentDefinition = lobbyScreen.AvailableBannerOrnaments[index];
        if (!(newBannerOrnamentDefinition == selectedBannerOrnamentDefinition))
        {
            SetOrnaments(newBannerOrnamentDefinition);
            string empireBaneMenEmpire = newBannerOrnamentDefinition.Name.ToString();
            string chatMessage = ChatEncoding.QueryBannerOrnament.Encode(sessionSlot.Index, empireBaneMenEmpire);
            session.SendChatMessage(chatMessage);
            Cyrotor.Framework.Application.Registry.SetValue(string.Format(Registers.SlotBannerOrnament, sessionSlot.Index), empireBaneMenEmpire);
        }
    }

    #endregion

    #region Tab

    [HeaderAttribute("Tabs")]
    [SerializeField]
    private LobbySlot_SettingsPanel_TabItem selectedTab;
    [SerializeField]
    private LobbySlot_SettingsPanel_TabItem personaTab;
    [SerializeField]
    private LobbySlot_SettingsPanel_TabItem symbolTab;
    [SerializeField]
    private LobbySlot_SettingsPanel_TabItem colorTab;

    /// <summary>
    /// Each tab is given its content transform. All three tabs share one Selected handler, which
    /// tracks the active tab.
    /// </summary>
    private void LoadTabs()
    {
        personaTab.LoadTab(personaTabContent);
        symbolTab.LoadTab(symbolTabContent);
        colorTab.LoadTab(colorTabContent);
        personaTab.Selected += SymbolTab_Selected;
        symbolTab.Selected += SymbolTab_Selected;
        colorTab.Selected += SymbolTab_Selected;
    }

    /// <summary>
    /// Removes the handlers before unloading the tabs, in the reverse order of LoadTabs.
    /// </summary>
    private void UnloadTabs()
    {
        colorTab.Selected -= SymbolTab_Selected;
        symbolTab.Selected -= SymbolTab_Selected;
        personaTab.Selected -= SymbolTab_Selected;
        colorTab.UnloadTab();
        symbolTab.UnloadTab();
        personaTab.UnloadTab();
    }
    /// <summary>
    /// Handles all three tabs. Unselecting the previous tab keeps only one selected. The tab stored
    /// here decides what RefreshSelectedTab updates and whether SelectBestFittingTab steps in.
    /// </summary>
    private void SymbolTab_Selected(LobbySlot_SettingsPanel_TabItem tabItem)
    {
        selectedTab?.Unselect();
        selectedTab = tabItem;
    }

    #endregion
    [SerializeField]
    private UIButton becomeSpectatorButton;
    [SerializeField]
    private UIButton doneButton;
    [SerializeField]
    private UIControl blurBackground;
    [SerializeField]
    private UIDropList factionDropList;

    private LobbySlot lobbySlot;
    private SessionSlot sessionSlot;
    private Cyrotor.Mercury.Session.Session session;
    private LobbyScreen lobbyScreen;
    private LobbyScreen_LobbySlotsPanel lobbySlotsPanel;
    private IPersonaDatabaseService personaDatabaseService;
    /// <summary>
    /// Whether the slot was computer-controlled when Bind ran. Unbind and Refresh read it to match
    /// what Bind set up.
    /// </summary>
    private bool isAISlot;

    /// <summary>
    /// Stores the slot and session, then decides whether the slot is computer-controlled. The
    /// persona tab and preview are shown only for such slots. The symbol tab, color tab and faction
    /// drop list are bound for every slot, and the persona tab only for computer slots. A computer
    /// slot is also locked through QueryLock; Unbind sends the matching unlock.
    /// </summary>
    public void Bind(LobbySlot lobbySlot, Cyrotor.Mercury.Session.Session session)
    {
        this.lobbySlot = lobbySlot;
        sessionSlot = lobbySlot.SessionSlot;
        this.session = session;
        isAISlot = !sessionSlot.IsHuman;
        personaTab.UITransform.VisibleSelf = isAISlot;
        personaPreview.VisibleSelf = isAISlot;
        BindSymbolTab(lobbyScreen.AvailableEmpireSymbols);
        BindColorTab(GetAllColorIndexes());
        factionDropList.Bind(lobbyScreen.AvailableFactions);
        if (isAISlot)
        {
            // Data may be longer than Length. Array.Resize gives an array of exactly Length
            // entries, a new one when the sizes differ, so BindPersonaTab creates one item per
            // real persona and lobbyScreen's list is left as it was.
            AvailablePersona[] availablePersonae = lobbyScreen.AvailablePersonae.Data;
            Array.Resize(ref availablePersonae, lobbyScreen.AvailablePersonae.Length);
            BindPersonaTab(availablePersonae);
            string chatMessage = ChatEncoding.QueryLock.Encode(sessionSlot.Index, locked: true);
            this.session.SendChatMessage(chatMessage);
        }
    }
    /// <summary>
    /// The unlock goes out before session and sessionSlot are cleared, because it needs both.
    /// Persona and preview rows are released only when isAISlot is set, which matches what Bind
    /// created.
    /// </summary>
    public void Unbind()
    {
        selectedTab?.Unselect();
        if (isAISlot)
        {
            string chatMessage = ChatEncoding.QueryLock.Encode(sessionSlot.Index, locked: false);
            session.SendChatMessage(chatMessage);
            UnbindPersonaTab();
            UnbindArchetypes();
            UnbindStrengthsAndBiases();
        }
        UnbindSymbolTab();
        UnbindColorTab();
        lobbySlot = null;
        sessionSlot = null;
        session = null;
    }
    /// <summary>
    /// Compares references, so the result is true only for the exact LobbySlot passed to the last
    /// Bind.
    /// </summary>
    public bool IsAttachedTo(LobbySlot lobbySlot)
    {
        return (lobbySlot == this.lobbySlot);
    }

    /// <summary>
    /// Must run before Bind and before the panel is shown, since both read lobbyScreen and the two
    /// services fetched here.
    /// </summary>
    internal void PostLoad(LobbyScreen lobbyScreen, LobbyScreen_LobbySlotsPanel lobbySlotsPanel)
    {
        this.lobbyScreen = lobbyScreen;
        this.lobbySlotsPanel = lobbySlotsPanel;
        personaDatabaseService = Cyrotor.Framework.Services.GetService<IPersonaDatabaseService>();
        avatarPictureService = Cyrotor.Framework.Services.GetService<IAvatarPictureService>();
        PostLoadSymbolTab();
    }
    /// <summary>
    /// Reverses PostLoad, clearing the symbol tab's service first and then the fields PostLoad set.
    /// </summary>
    internal void PreUnload()
    {
        PreUnloadSymbolTab();
        avatarPictureService = null;
        personaDatabaseService = null;
        lobbyScreen = null;
        lobbySlotsPanel = null;
    }
    /// <summary>
    /// Fills the preview from the slot each time the panel opens: background color, symbol,
    /// portrait, then the faction drop list and the spectator button. It expects Bind to have set
    /// selectedColorIndex and the slot's symbol to be in the lobby's list. It ends by selecting the
    /// symbol tab, so every show starts there.
    /// </summary>
    protected override void OnBeginShow(bool instant)
    {
        base.OnBeginShow(instant);
        blurBackground.UITransform.VisibleSelf = true;
        int colorIndex = GetAllColorIndexes()[selectedColorIndex];
        PaletteColor paletteColor = lobbyScreen.EmpireColors[colorIndex];
        SetColoredBackground(paletteColor);
        int indexOfEmpireSymbol = GetIndexOfEmpireSymbol(sessionSlot.EmpireSymbol);
        EmpireSymbolDefinition empireSymbolDefinition = lobbyScreen.AvailableEmpireSymbols[indexOfEmpireSymbol];
        SetEmpireSymbol(empireSymbolDefinition);
        // Copied to a local because SetPortrait takes the summary by ref.
        AvatarSummary avatarSummary = sessionSlot.AvatarSummary;
        SetPortrait(ref avatarSummary);
        int bannerOrnamentIndex = GetIndexOfBannerOrnament(sessionSlot.BannerOrnament);
        if (bannerOrnamentIndex == -1)
            bannerOrnamentIndex = GetIndexOfBannerOrnament(BannerOrnamentDefinition.DefaultBannerOrnamentName);
        // The faction drop list shows only when the build's accessibility level is at or below
        // ExperimentalDevelopment and more than one faction is available. When hidden, it is not
        // refreshed.
        factionDropList.UITransform.VisibleSelf = Cyrotor.Framework.Application.Version.Accessibility <= Cyrotor.Framework.Accessibility.ExperimentalDevelopment && lobbyScreen.AvailableFactions.Count > 1;
        if (factionDropList.UITransform.VisibleSelf)
        {
            factionDropList.UITransform.InteractiveSelf = !lobbyScreen.IsMultiplayerSave;
            int @int = GetIndexOfFaction(sessionSlot.FactionName);
            factionDropList.RefreshItems();
            factionDropList.SelectIndex(@int, true, true);
        }
        // The spectator button shows only to a non-hosting member of a multiplayer game, on the
        // local player's own slot, when the session metadata flag "AllowSpectator" is true.
        becomeSpectatorButton.UITransform.VisibleSelf = session.IsMultiplayerGame && !session.IsHosting && lobbySlot.IsSlotOfLocalPlayer && session.Metadata.GetMetadata<bool>("AllowSpectator");
        symbolTab.Select();
    }

    protected override void OnBeginHide(bool instant)
    {
        // The blur is hidden before base.OnBeginHide runs.
        blurBackground.UITransform.VisibleSelf = false;
        base.OnBeginHide(instant);
    }

    /// <summary>
    /// Child controls are loaded before base.Load and before any pool or event is wired. Unload
    /// removes each event added here.
    /// </summary>
    protected override void Load()
    {
        symbolTable.LoadIfNecessary();
        colorTable.LoadIfNecessary();
        personaTable.LoadIfNecessary();
        factionDropList.LoadIfNecessary();
        becomeSpectatorButton.LoadIfNecessary();
        doneButton.LoadIfNecessary();
        base.Load();
        LoadTabs();
        LoadPersonaTable();
        LoadSymbolTab();
        LoadColorTab();
        LoadPreviewTablesAndPools();
        factionDropList.Configure(BindFactionItem);
        factionDropList.SelectionChange += FactionDropList_SelectionChange;
        becomeSpectatorButton.LeftClick += BecomeSpectatorButton_LeftClick;
        doneButton.LeftClick += DoneButton_LeftClick;
        blurBackground.RightMouseUp += BlurBackground_RightMouseUp;
    }
    
    protected override void Unload()
    {
        blurBackground.RightMouseUp -= BlurBackground_RightMouseUp;
        becomeSpectatorButton.LeftClick -= BecomeSpectatorButton_LeftClick;
        doneButton.LeftClick -= DoneButton_LeftClick;
        factionDropList.SelectionChange -= FactionDropList_SelectionChange;
        UnloadColorTable();
        UnloadSymbolTab();
        UnloadTabs();
        UnloadPreviewTablesAndPools();
        base.Unload();
    }

    protected override void Refresh()
    {
        base.Refresh();
        bool isAIControlled = !sessionSlot.IsHuman;
        // If the slot switches between human and computer while the panel is open, the panel
        // closes, because the persona tab was bound for the old kind. isAISlot keeps the old kind
        // so Unbind releases what Bind set up, and the refresh below does not run.
        if (isAISlot != isAIControlled)
        {
            lobbySlotsPanel.HideSettingsPanel();
            return;
        }
        isAISlot = isAIControlled;
        // The faction list and spectator button are recomputed on every refresh.
        // SelectBestFittingTab runs before RefreshSelectedTab, so a human slot never refreshes the
        // persona tab.
        RefreshFactionDropList();
        becomeSpectatorButton.UITransform.VisibleSelf = session.IsMultiplayerGame && !session.IsHosting && lobbySlot.IsSlotOfLocalPlayer && session.Metadata.GetMetadata<bool>("AllowSpectator");
        SelectBestFittingTab();
        RefreshSelectedTab();
    }

    /// <summary>
    /// Polls the pending portrait until it arrives, then forwards the update to every persona item.
    /// </summary>
    protected override void SpecificUpdate()
    {
        base.SpecificUpdate();
        if (waitingForPictureRequest)
        {
            waitingForPictureRequest = !FetchAvatarTexture();
        }
        int itemCount = personaItems.Count;
        for (int i = 0; i < itemCount; i++)
        {
            personaItems.Data[i].SpecificUpdate();
        }
    }

    /// <summary>
    /// Same visibility and selection rules as in OnBeginShow, applied again on each refresh.
    /// </summary>
    private void RefreshFactionDropList()
    {
        factionDropList.UITransform.VisibleSelf = Cyrotor.Framework.Application.Version.Accessibility <= Cyrotor.Framework.Accessibility.ExperimentalDevelopment && lobbyScreen.AvailableFactions.Count > 1;
        if (factionDropList.UITransform.VisibleSelf)
        {
            factionDropList.UITransform.InteractiveSelf = !lobbyScreen.IsMultiplayerSave;
            int @int = GetIndexOfFaction(sessionSlot.FactionName);
            factionDropList.RefreshItems();
            factionDropList.SelectIndex(@int, true, true);
        }
    }

    /// <summary>
    /// On success it shows the portrait, hides the loader and returns true, and the caller clears
    /// waitingForPictureRequest. On failure nothing changes, so the next update tries again.
    /// </summary>
    private bool FetchAvatarTexture()
    {
        UITexture texture = UITexture.None;
        if (avatarPictureService.TryGetLobbySlotAvatarPicture(avatarPictureRequest, out texture))
        {
            portrait.Texture = texture;
            loadingAvatarShowable.Hide(false);
            portraitShowable.Show(false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns 0..n-1 for the current palette's major empire colors. For example, 8 colors give
    /// {0,1,...,7}. This keeps table positions equal to palette indexes.
    /// </summary>
    private int[] GetAllColorIndexes()
    {
        int colorCount = session.GetCurrentPalette().MajorEmpiresColors.Length;
        int[] allColorIndexes = new int[colorCount];
        for (int i = 0; i < colorCount; i++)
        {
            allColorIndexes[i] = i;
        }
        return allColorIndexes;
    }

    /// <summary>
    /// Linear search that returns the first index whose name matches, or -1.
    /// </summary>
    private int GetIndexOfEmpireSymbol(StaticString empireSymbolName)
    {
        int count = lobbyScreen.AvailableEmpireSymbols.Count;
        for (int i = 0; i < count; i++)
        {
            if (lobbyScreen.AvailableEmpireSymbols[i].Name == empireSymbolName)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Linear search that returns the first faction index with that name, or -1.
    /// </summary>
    private int GetIndexOfFaction(StaticString factionDefinitionName)
    {
        int count = lobbyScreen.AvailableFactions.Count;
        for (int i = 0; i < count; i++)
        {
            if (lobbyScreen.AvailableFactions[i].Name == factionDefinitionName)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Linear search that returns the first ornament index with that name, or -1. Callers fall back
    /// to the default ornament's name on -1.
    /// </summary>
    private int GetIndexOfBannerOrnament(StaticString bannerOrnamentDefinitionName)
    {
        int count = lobbyScreen.AvailableBannerOrnaments.Count;
        for (int i = 0; i < count; i++)
        {
            if (lobbyScreen.AvailableBannerOrnaments[i].Name == bannerOrnamentDefinitionName)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Same rule as CanPickUpColor, applied to faction names. BindFactionItem uses it for row
    /// interactivity and the tooltip.
    /// </summary>
    private bool CanPickUpFaction(StaticString factionName)
    {
        foreach (SessionSlot s in session.Slots)
        {
            if (s == sessionSlot)
                continue;
            else if (s.FactionName == factionName)
                return s.AssignedUser == null || (s.AssignedUser == session.LocalMember && sessionSlot.AssignedUser == null);
        }
        return true;
    }

    /// <summary>
    /// The persona tab is hidden for human slots. If it is still the active tab while the slot is
    /// human, selection moves to the symbol tab.
    /// </summary>
    private void SelectBestFittingTab()
    {
        if (!isAISlot && selectedTab == personaTab)
        {
            symbolTab.Select();
        }
    }

    /// <summary>
    /// Only the active tab is refreshed. The persona tab refreshes only for computer slots.
    /// </summary>
    private void RefreshSelectedTab()
    {
        if (selectedTab == personaTab)
        {
            if (isAISlot)
            {
                RefreshPersonaTab(lobbyScreen.AvailablePersonae.Data);
            }
        }
        else if (selectedTab == symbolTab)
        {
            RefreshSymbolTab(lobbyScreen.AvailableEmpireSymbols);
        }
        else if (selectedTab == colorTab)
        {
            RefreshColorTab(GetAllColorIndexes());
        }
    }

    /// <summary>
    /// Row binder for the faction drop list. The label is the faction mapper's title, or an error
    /// text when the title is missing. Rows other than the list's current item also get
    /// availability: a taken faction becomes non-interactive. Their tooltip holds the description,
    /// then the first affinity's title, then a taken notice, each separated by a blank line.
    /// </summary>
    private void BindFactionItem(UITransform item, object entry)
    {
        DropListItemText factionItem = item.GetComponent<DropListItemText>();
        Cyrotor.Mercury.Data.Simulation.FactionDefinition factionDefinition = (Cyrotor.Mercury.Data.Simulation.FactionDefinition)entry;
        Cyrotor.Mercury.Data.Simulation.FactionAffinityDefinition factionAffinityDefinition = Utils.GameUtils.GetFirstFactionAffinityDefinition(factionDefinition.Name);
        UIMapper factionUIMapper = Utils.DataUtils.GetUIMapper(factionDefinition.Name);
        UILabel label = factionItem.Label;
        string factionTitle = factionUIMapper?.Title;
        if (factionTitle == null)
        {
            factionTitle = Utils.TextUtils.ErrorText(string.Format("Missing UIMapper for faction '{0}'", factionDefinition.Name));
        }
        label.Text = factionTitle;
        if (item != factionDropList.CurrentItem)
        {
            bool canPickUp = CanPickUpFaction(factionDefinition.Name);
            item.InteractiveSelf = canPickUp;
            stringBuilder.Clear();
            stringBuilder.Append(!string.IsNullOrEmpty(factionUIMapper?.Description) ? Utils.TextUtils.Localize(factionUIMapper?.Description) : Utils.TextUtils.ErrorText($"Missing UIMapper for value '{factionDefinition.Name}'"));
            if (factionAffinityDefinition != null)
            {
                stringBuilder.Append("\n\n" + Utils.TextUtils.Localize(Utils.DataUtils.GetTitle(factionAffinityDefinition.Name)));
            }
            if (!canPickUp)
            {
                stringBuilder.Append("\n\nThis culture has already been chosen by another player.");
            }
            factionItem.Tooltip.Message = stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Nothing is sent when the chosen faction is already the slot's. Otherwise QueryFaction asks
    /// for the change, and the name is stored in the registry under Registers.SlotFactionName
    /// formatted with the slot index.
    /// </summary>
    private void FactionDropList_SelectionChange(IUIDropList factionDropList, int index)
    {
        Cyrotor.Mercury.Data.Simulation.FactionDefinition factionDefinition = (Cyrotor.Mercury.Data.Simulation.FactionDefinition)factionDropList.SelectedEntry;
        if (factionDefinition.Name != sessionSlot.FactionName)
        {
            string factionName = factionDefinition.Name.ToString();
            string chatMessage = ChatEncoding.QueryFaction.Encode(sessionSlot.Index, factionName);
            session.SendChatMessage(chatMessage);
            Cyrotor.Framework.Application.Registry.SetValue(string.Format(Registers.SlotFactionName, sessionSlot.Index), factionName);
        }
    }

    /// <summary>
    /// Sends the spectator request with the local member's network identifier, then closes the
    /// panel.
    /// </summary>
    private void BecomeSpectatorButton_LeftClick(IUIButton becomeSpectatorButton)
    {
        session.SendChatMessage(ChatEncoding.QueryBecomeSpectator.Encode(session.LocalMember.NetworkIdentifier));
        lobbySlotsPanel.HideSettingsPanel();
    }

    /// <summary>
    /// Closes through lobbySlotsPanel.HideSettingsPanel, the same path Refresh uses when the slot's
    /// kind changes.
    /// </summary>
    private void DoneButton_LeftClick(IUIButton doneButton)
    {
        lobbySlotsPanel.HideSettingsPanel();
    }

    /// <summary>
    /// A right click on the blurred backdrop closes the panel through the same slots-panel call.
    /// </summary>
    private void BlurBackground_RightMouseUp(IUIControl control, Vector2 position)
    {
        lobbySlotsPanel.HideSettingsPanel();
    }
}
}
