/*
 * Shows one resource as an icon or text symbol next to a formatted amount, with an optional
 * tooltip, a first-gain effect and debug cheat buttons. A Bind call picks the resource, either by
 * definition name or by UI resource type, and resolves its UIMapper. The Refresh overloads then
 * write the label and icon through InternalRefresh, which resolves the mapper again against the
 * current empire on every call. The last amount shown and its affordability are kept, so the
 * icon-colour style mutator can redraw without a new Refresh. Unbind and Clear reset the state
 * that Bind and the numeric Refresh calls build up.
 */
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  using System.Diagnostics.CodeAnalysis;
  using Cyrotor.Graphics.Profiler;
  using Cyrotor.Graphics.Themed;
  using Cyrotor.Mercury.Data.Simulation;
  using Cyrotor.Mercury.Interop;
  using Cyrotor.Mercury.Presentation;
  using Cyrotor.Mercury.Sandbox;
  using Cyrotor.Mercury.UI.Tooltips;
  using Cyrotor.Mercury.UI.UIFx;
  using Cyrotor.UI;
  using Cyrotor.UI.Interactables;
  using Cyrotor.UI.Renderers;
  using Cyrotor.UI.Styles.Scene;
  using UnityEngine;

  public class ResourceItem : UIIndexedComponent, IUIStyleTarget
  {
    private const string BasicsGroup = "Basics";

    private const string ResourceColorGroup = "Resource Color";

    //--

    [SerializeField]
    private UILabel label;

    /// <summary>
    /// When a text symbol is shown, it goes before the amount ("S 12") instead of after it ("12
    /// S").
    /// </summary>
    [SerializeField]
    private bool symbolBeforeValue;

    /// <summary>
    /// When set, affordability is shown through a style tag, and the resource colouring in
    /// InternalRefresh is skipped entirely.
    /// </summary>
    [SerializeField]
    private bool colorizeInRedIfCannotAfford;

    [SerializeField]
    private UIImage picto;

    [SerializeField]
    private UITooltip tooltip;

    [SerializeField]
    private UIButton debugButton;

    /// <summary>
    /// Effect started when the access count rises from exactly zero to above zero between two
    /// numeric refreshes.
    /// </summary>
    [SerializeField]
    private UIFxRenderer firstGainFx;

    [SerializeField]
    private StyleAdditionalTagListeners additionalTagsListeners;

    //--

    [SerializeField]
    private UIStyleController styleController;

    /// <summary>
    /// Turns on tinting of the icon or symbol; it has no effect while colorizeInRedIfCannotAfford
    /// is set.
    /// </summary>
    [SerializeField]
    private bool coloredResource = true;

    /// <summary>
    /// Chooses the mapper's colour (clear when no mapper resolves) instead of
    /// resourceOverrideColor.
    /// </summary>
    [SerializeField]
    private bool useResourceMapperColor = true;

    /// <summary>
    /// Also the value that the IconColor style mutator reads and writes.
    /// </summary>
    [SerializeField]
    private Color resourceOverrideColor = Color.white;

    //--

    private UIResourceType uiResourceType = UIResourceType.None;

    private StaticString resourceName = StaticString.Empty;

    private UIMapper resourceUIMapper;

    /// <summary>
    /// Set only by the name-based Bind; while it is non-null, UpdateUIMapper resolves the mapper
    /// from it and ignores uiResourceType.
    /// </summary>
    private ResourceDefinition resourceDefinition;

    private ResourceItemTooltipTarget resourceItemTooltipTarget = new ResourceItemTooltipTarget();

    /// <summary>
    /// One-element buffer reused by the access-info Refresh, so the tooltip gets a single entry
    /// without a new array being made.
    /// </summary>
    private ResourceAccessInfo[] resourceAccessInfo = new ResourceAccessInfo[1];

    /// <summary>
    /// Access count from the last numeric refresh. A value of -1 means unknown, so the first-gain
    /// effect cannot fire on the first numeric refresh after Clear or a string refresh.
    /// </summary>
    private int previousNumberOfAccess = -1;

    /// <summary>
    /// Last arguments given to InternalRefresh, replayed by the style mutator's setter.
    /// </summary>
    private string lastFormattedAmount = string.Empty;

    private bool lastCanAfford = true;

    /// <summary>
    /// IsBoundTo answers false until a Bind completes, and again after Unbind.
    /// </summary>
    private bool isBound = false;

    //--

    public ResourceItemTooltipTarget TooltipTarget
    {
      get { return this.resourceItemTooltipTarget; }
    }

    ref UIStyleController IUIStyleTarget.StyleController
    {
      get { return ref this.styleController; }
    }

    //--

    public void SetTooltipAnchor(UITransform anchor)
    {
      // Without a tooltip there is nothing to anchor.
      if (this.tooltip == null)
      {
        return;
      }

      this.tooltip.Anchor = anchor;
    }

    public bool IsBoundTo(StaticString resourceName)
    {
      // Compares only the name; an item bound by type alone holds whatever name was last set,
      // which is empty after Unbind.
      return this.isBound && (this.resourceName == resourceName);
    }

    public bool IsBoundTo(UIResourceType uiResourceType)
    {
      return this.isBound && (this.uiResourceType == uiResourceType);
    }

    public void Bind(StaticString resourceDefinitionName, object tooltipContext = null)
    {
      this.resourceName = resourceDefinitionName;
      this.resourceDefinition = GameUtils.Resources.GetDefinition(resourceDefinitionName);

      // The mapper must be resolved before InternalBind, which reads it for the picto and the
      // tooltip.
      this.UpdateUIMapper();
      this.InternalBind(tooltipContext);
    }

    public void Bind(UIResourceType uiResourceType)
    {
      // resourceDefinition is left as it was, so a definition from an earlier name bind that was
      // not followed by Unbind still decides the mapper.
      this.uiResourceType = uiResourceType;

      this.UpdateUIMapper();
      this.InternalBind();
    }

    /// <summary>
    /// Resets the name, type, definition and mapper, so the next UpdateUIMapper follows the
    /// next Bind.
    /// </summary>
    public void Unbind()
    {
      this.resourceName = StaticString.Empty;
      this.uiResourceType = UIResourceType.None;
      this.resourceUIMapper = null;
      this.resourceDefinition = null;

      if (this.tooltip != null)
      {
        // Drops the definition, costs and access infos held by the shared tooltip target.
        this.resourceItemTooltipTarget.Clear();

        this.tooltip.Unbind();
      }

      // Resets first-gain tracking and stops any running effect.
      this.Clear();
      this.isBound = false;
    }

    public void Clear()
    {
      this.previousNumberOfAccess = -1;

      if (this.firstGainFx != null)
      {
        this.firstGainFx.StopUIFx();
      }
    }

    public void Refresh(ref ResourceInfo resourceInfo)
    {
      // Always treated as affordable; the amount is the access count passed through FormatAmount.
      string formattedAmount = Utils.FormatUtils.FormatAmount(resourceInfo.AccessCount, true);
      this.InternalRefresh(formattedAmount, true);

      // The cast truncates the access count to an int for the zero-to-positive check.
      int numberOfAccess = (int)resourceInfo.AccessCount;
      this.RefreshFirstGainFx(numberOfAccess);
      this.previousNumberOfAccess = numberOfAccess;
    }

    public void Refresh(ref ResourceAccessInfo resourceAccessInfo, bool showValue = true)
    {
      // Reads the current empire's entry for this resource, not the info passed in, so this
      // overload needs a definition from the name-based Bind.
      ref ResourceInfo currentResourceInfo = ref GameUtils.GetCurrentEmpireInfo().ResourceInfo[(int)this.resourceDefinition.ResourceType];
      // With showValue false, the label can still show the symbol alone.
      string formattedAmount = showValue ? Utils.FormatUtils.FormatAmount(currentResourceInfo.AccessCount, true) : string.Empty;
      // Owned access is compared with the required level: 2 owned against LevelAccess 3 gives
      // false, which adds the not-enough tag when colorizing is on.
      this.InternalRefresh(formattedAmount, currentResourceInfo.AccessCount >= resourceAccessInfo.LevelAccess);

      int numberOfAccess = (int)currentResourceInfo.AccessCount;
      this.RefreshFirstGainFx(numberOfAccess);

      if (this.tooltip != null)
      {
        // The single-entry buffer is refilled on each call, so the count given to the tooltip is
        // always 1.
        this.resourceAccessInfo[0] = resourceAccessInfo;
        this.resourceItemTooltipTarget.ResourceAccessInfos = this.resourceAccessInfo;
        this.resourceItemTooltipTarget.ResourceAccessInfosCount = this.resourceAccessInfo.Length;
      }

      this.previousNumberOfAccess = (int)currentResourceInfo.AccessCount;
    }

    public void Refresh(string formattedAmount, bool canAfford = true)
    {
      this.InternalRefresh(formattedAmount, canAfford);
      // A plain string carries no count, so tracking resets and the next numeric refresh cannot
      // trigger the first-gain effect.
      this.previousNumberOfAccess = -1;
    }

    public bool IsStyleValueApplied(StaticString key)
    {
      return this.styleController.ContainsValue(key);
    }

    protected override void Load()
    {
      this.debugButton?.LoadIfNecessary();
      base.Load();

      // Binds the style controller to this item, so style values, including the IconColor mutator,
      // can be applied to it.
      this.styleController.Bind(this);

      if (this.debugButton != null)
      {
        this.debugButton.LeftClick += this.DebugButton_LeftClick;
        this.debugButton.MiddleClick += this.DebugButton_MiddleClick;
      }

      this.additionalTagsListeners.Reload();
    }

    protected override void Unload()
    {
      // Detaches the same handlers that Load attached, keeping subscriptions balanced across load
      // cycles.
      if (this.debugButton != null)
      {
        this.debugButton.LeftClick -= this.DebugButton_LeftClick;
        this.debugButton.MiddleClick -= this.DebugButton_MiddleClick;
      }

      this.styleController.Unbind();
      this.additionalTagsListeners.Unload();

      base.Unload();
    }

    /// <summary>
    /// Reached by reflection through MutatorsProvider; registers the IconColor style value against
    /// resourceOverrideColor.
    /// </summary>
    [MutatorsProvider]
    [SuppressMessage("CodeQuality", "IDE0051:Remove unused private members", Justification = "Reflection")]
    private static void LoadStyles(MutatorsReceiver receiver)
    {
      // The setter re-renders with the last shown amount, so a style change to the icon colour
      // keeps the label's number.
      receiver.Add(new MutatorSet<ResourceItem, Color>(StyleItemIdentifiers.IconColor, t => t.resourceOverrideColor, (t, x) =>
      {
        t.resourceOverrideColor = x;
        t.InternalRefresh(t.lastFormattedAmount, t.lastCanAfford);
      }));
    }

    private void UpdateUIMapper()
    {
      // A definition gives a mapper that depends on the empire; without one, the mapper comes from
      // the UIResourceType enum mapping. A missing mapper is only logged and left null, and
      // callers fall back to defaults.
      if (this.resourceDefinition != null)
      {
        ref EmpireInfo currentEmpireInfo = ref GameUtils.GetCurrentEmpireInfo();
        this.resourceUIMapper = GameUtils.Resources.GetUIMapper(this.resourceDefinition.ResourceType, ref currentEmpireInfo);
        if (this.resourceUIMapper == null)
        {
          Diagnostics.LogError($"Missing UIMapper for resource {this.resourceName}");
        }
      }
      else
      {
        this.resourceUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(this.uiResourceType);
        if (this.resourceUIMapper == null)
        {
          Diagnostics.LogError($"Missing UIMapper for UIResourceType {this.uiResourceType}");
        }
      }
    }

    private void InternalBind(object tooltipContext = null)
    {
      if (this.picto != null)
      {
        // A missing mapper leaves a white texture rather than none.
        this.picto.Texture = this.resourceUIMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.White;
      }

      if (this.tooltip != null)
      {
        this.resourceItemTooltipTarget.Refresh(this.resourceUIMapper);
        this.resourceItemTooltipTarget.ResourceDefinition = this.resourceDefinition;
        // When no context is given, the tooltip target serves as its own context.
        this.tooltip.Bind(TooltipUtils.Resource, this.resourceItemTooltipTarget, tooltipContext ?? this.resourceItemTooltipTarget);
      }

      this.isBound = true;
    }

    private void InternalRefresh(string formattedAmount, bool canAfford)
    {
      this.lastFormattedAmount = formattedAmount;
      this.lastCanAfford = canAfford;
      // Resolved again on each refresh, because the definition path reads the current empire info
      // at call time.
      this.UpdateUIMapper();

      if (this.picto != null)
      {
        this.picto.Texture = this.resourceUIMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.White;
      }

      if (this.tooltip != null)
      {
        this.resourceItemTooltipTarget.EmpireIndex = GameUtils.GetCurrentEmpireInfo().EmpireIndex;
      }

      bool hasIcon = this.picto != null && this.picto.TextureRef.IsDefined;
      bool hasText = !string.IsNullOrEmpty(formattedAmount);
      bool hasSymbol = false;
      // A symbol is used only when the picto has no defined texture; while an icon is shown,
      // symbol stays empty.
      string symbol = hasIcon ? string.Empty : this.resourceUIMapper?.Symbol ?? string.Empty;
      hasSymbol = !string.IsNullOrEmpty(symbol);

      if (this.colorizeInRedIfCannotAfford)
      {
        this.ApplyNotEnoughResourcesTag(canAfford);
      }

      // Resource colouring applies only when affordability colouring is off.
      if (!this.colorizeInRedIfCannotAfford && this.coloredResource)
      {
        // If useResourceMapperColor is set, the mapper's colour is used, or clear when there is no
        // mapper; otherwise the override colour is used.
        Color resourceColor = this.useResourceMapperColor ? this.resourceUIMapper?.Color ?? Color.clear : this.resourceOverrideColor;
        if (hasIcon)
        {
          this.picto.Color = resourceColor;
        }

        if (hasSymbol)
        {
          symbol = TextUtils.ColorizeText(symbol, resourceColor);
        }
      }

      // Example: amount "12" and symbol "S" give "S 12" or "12 S". With no amount, the symbol
      // shows alone, and with neither the label is empty.
      if (hasText)
      {
        if (hasSymbol)
        {
          this.label.Text = this.symbolBeforeValue ? $"{symbol} {formattedAmount}" : $"{formattedAmount} {symbol}";
        }
        else
        {
          this.label.Text = formattedAmount;
        }
      }
      else
      {
        this.label.Text = hasSymbol ? symbol : string.Empty;
      }

      // An empty label is hidden rather than shown blank.
      this.label.UITransform.VisibleSelf = !string.IsNullOrEmpty(this.label.Text);
    }

    private void ApplyNotEnoughResourcesTag(bool canAfford, bool instant = false)
    {
      // Tags are rebuilt from scratch on each call, so a resource that becomes affordable loses
      // the not-enough tag.
      this.additionalTagsListeners.ClearTags();
      if (!canAfford)
      {
        this.additionalTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.NotEnoughResources);
      }

      this.additionalTagsListeners.ApplyTags(instant);
    }

    private void RefreshFirstGainFx(int accessCount)
    {
      if (this.firstGainFx == null)
      {
        return;
      }

      // Fires only on a step from 0 to a positive count: refreshes with 0 then 3 start it, while
      // -1 (unknown) then 3 does not.
      if (this.previousNumberOfAccess == 0 && accessCount > 0)
      {
        this.firstGainFx.StartUIFx();
      }
    }

    private void DebugButton_LeftClick(IUIButton source)
    {
      if (GodMode.Enabled)
      {
        this.SendGiveGodResourceOrder(true);
      }
    }

    private void DebugButton_MiddleClick(IUIButton source)
    {
      if (GodMode.Enabled)
      {
        this.SendGiveGodResourceOrder(false);
      }
    }

    private void SendGiveGodResourceOrder(bool giveGodAccess)
    {
      // An item bound by UIResourceType alone has no resource type to send, so no order is posted.
      if (this.resourceDefinition == null)
      {
        return;
      }

      int quantity = CheatUtils.GetCheatAmount(1, 5);
      // God access is requested only for a positive quantity; a left click asks for it and a
      // middle click never does.
      giveGodAccess &= quantity > 0;

      SandboxManager.PostOrder(new OrderGiveGodResource()
      {
        ResourceType = this.resourceDefinition.ResourceType,
        GiveGodAccess = giveGodAccess,
        QuantityOfAccess = (uint) quantity,
      });
    }
  }
}
