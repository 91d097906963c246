/*
 * Draws a collectible as an amount label followed by a shape: a circle, a squircle or a custom
 * textured rect. The shape holds a background, an inner content fill and an icon. Render picks a
 * drawing routine by shape type, and each routine calls ComputeRects, which also resizes the
 * widget width to fit label and shape. The label is drawn last, and only when there is text and a
 * positive font size. The ProcessedText behind the label exists only between Load and Unload, and
 * transform, resolution and validation callbacks do nothing while unloaded. Style mutators let the
 * styling system read and write the shape, color, icon, offset and radius fields.
 */
using System;
using Cyrotor.Graphics.Text;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Styles.Scene;
using Cyrotor.UI.Text;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  [ExecuteInEditMode]
  public class CuriosityCollectibleWidget : UIWidget, IUIResolutionDependent
  {
    [Header("Shape")]
    [SerializeField]
    private CuriosityCollectibleWidget.ShapeType shapeType = CuriosityCollectibleWidget.ShapeType.Custom;
    [Header("Background")]
    [SerializeField]
    private UITexture customShape;
    [SerializeField]
    [UIMaterialId(UIPrimitiveType.Image)]
    private UIMaterialId customShapeMaterial;
    [SerializeField]
    [Tooltip("Margin around the Shape. Used to fit to the Image asset.")]
    private float shapeMargin;
    [SerializeField]
    private Vector2 backgroundSize = Vector2.zero;
    [SerializeField]
    private Color backgroundColor = new Color(47f, 47f, 64f, 128f);
    [SerializeField]
    private float backgroundThickness = 1f;
    [Header("Content")]
    [SerializeField]
    private Color contentColor = new Color(47f, 47f, 64f, (float) byte.MaxValue);
    [SerializeField]
    private UITexture icon;
    [SerializeField]
    [UIMaterialId(UIPrimitiveType.Image)]
    private UIMaterialId iconMaterial;
    [SerializeField]
    private Color iconColor = Color.white;
    [SerializeField]
    private float imageBottomOffset;
    [SerializeField]
    [Tooltip("If null, the Image will cover the full UITransform")]
    private Vector2 imageSize = Vector2.zero;
    [Header("Text")]
    [SerializeField]
    private string amountText;
    [SerializeField]
    private FontFamily amountLabelFontFamily;
    [SerializeField]
    private FontFace amountLabelFontFace;
    [SerializeField]
    [UIMaterialId(UIPrimitiveType.Label)]
    private UIMaterialId textMaterial;
    [SerializeField]
    private float textRightMargin;
    [Header("Specifics")]
    [SerializeField]
    private float squircleCornerRadius = 2f;
    [SerializeField]
    private uint amountLabelFontSize = 24;
    [SerializeField]
    private Color amountLabelColor = Color.white;
    [NonSerialized]
    private Alignment textAlignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Center);
    [NonSerialized]
    private ProcessedText processedText;

    private UITexture CustomShape
    {
      get => this.customShape;
      set => this.customShape = value;
    }

    private UITexture Icon
    {
      get => this.icon;
      set => this.icon = value;
    }

    /// <summary>
    /// The label needs both non-empty text and a non-zero font size.
    /// </summary>
    private bool HasText => !string.IsNullOrEmpty(this.amountText) && (double) this.amountLabelFontSize > 0.0;

    /// <summary>
    /// The material name is wrapped in a new UIMaterialId; both values are used at the next render.
    /// </summary>
    public void SetIcon(UITexture icon, string material)
    {
      this.Icon = icon;
      this.iconMaterial = new UIMaterialId(material);
    }

    public void SetColor(Color color) => this.iconColor = color;

    /// <summary>
    /// Keeps the raw text for later rebuilds and pushes the localized form to the label. Call only
    /// while loaded: it dereferences processedText without the Loaded check the callbacks use.
    /// </summary>
    public void SetAmount(string text)
    {
      this.amountText = text;
      this.processedText.RawText = TextUtils.Localize(this.amountText);
    }

    public void OnResolutionChanged(
      float oldWidth,
      float oldHeight,
      float newWidth,
      float newHeight)
    {
      if (!this.Loaded)
        return;
      this.processedText.OnPositioningContextChanged();
    }

    protected override void Load()
    {
      // The main fullscreen view must be loaded before base loading and text creation, because
      // CreateNewProcessedText passes it to the ProcessedText constructor.
      UIHierarchyManager.Instance.MainFullscreenView.LoadIfNecessary();
      base.Load();
      this.processedText = this.CreateNewProcessedText();
    }

    protected override void Unload()
    {
      // Dropping the label before base unloading matches the Loaded guards, which stop later
      // callbacks from touching it.
      this.processedText = null;
      base.Unload();
    }

    protected override void OnValidate()
    {
      base.OnValidate();
      if (!this.Loaded)
        return;
      // Rebuilds the label so inspector edits to text, font, size or color take effect; skipped
      // while unloaded because there is nothing to rebuild yet.
      this.processedText = this.CreateNewProcessedText();
    }

    protected override sealed void OnTransformGlobalPositionChanged()
    {
      if (!this.Loaded)
        return;
      // Keeps the label's global placement in step with the transform.
      this.processedText.UpdateLocalToGlobalMatrix(this.UITransform.LocalToGlobalMatrix);
    }

    protected override sealed void OnTransformLocalRectChanged()
    {
      if (!this.Loaded)
        return;
      // Render overwrites this with the computed text rect, so this value only holds until the
      // next draw.
      this.processedText.UnscaledLocalRect = this.UITransform.LocalRect;
    }

    protected override void Render(UIPrimitiveDrawer drawer)
    {
      // Every branch lays out through ComputeRects and draws background, content, icon, then
      // label; only the primitive used for background and content differs.
      switch (this.shapeType)
      {
        case CuriosityCollectibleWidget.ShapeType.Round:
          this.RenderRound(drawer);
          break;
        case CuriosityCollectibleWidget.ShapeType.Squircle:
          this.RenderSquircle(drawer);
          break;
        case CuriosityCollectibleWidget.ShapeType.Custom:
          this.RenderCustom(drawer, this.customShape);
          break;
      }
    }

    [MutatorsProvider]
    private static void LoadStyles(MutatorsReceiver receiver)
    {
      receiver.Add<CuriosityCollectibleWidget, int>(CuriosityCollectibleWidget.Mutators.ShapeType);
      receiver.Add<CuriosityCollectibleWidget, UITexture>(CuriosityCollectibleWidget.Mutators.Shape);
      receiver.Add<CuriosityCollectibleWidget, float>(CuriosityCollectibleWidget.Mutators.ShapeMargin);
      receiver.Add<CuriosityCollectibleWidget, Color>(CuriosityCollectibleWidget.Mutators.BackgroundColor);
      receiver.Add<CuriosityCollectibleWidget, float>(CuriosityCollectibleWidget.Mutators.BackgroundThickness);
      receiver.Add<CuriosityCollectibleWidget, Color>(CuriosityCollectibleWidget.Mutators.ContentColor);
      receiver.Add<CuriosityCollectibleWidget, UITexture>(CuriosityCollectibleWidget.Mutators.IconTexture);
      receiver.Add<CuriosityCollectibleWidget, Color>(CuriosityCollectibleWidget.Mutators.IconColor);
      receiver.Add<CuriosityCollectibleWidget, float>(CuriosityCollectibleWidget.Mutators.IconWidth);
      receiver.Add<CuriosityCollectibleWidget, float>(CuriosityCollectibleWidget.Mutators.IconHeight);
      receiver.Add<CuriosityCollectibleWidget, float>(CuriosityCollectibleWidget.Mutators.BottomAnchorOffset);
      receiver.Add<CuriosityCollectibleWidget, float>(CuriosityCollectibleWidget.Mutators.CornerRadius);
    }

    private void RenderCustom(UIPrimitiveDrawer drawer, UITexture shape)
    {
      // Background and content use the same texture and material and differ only in rect and
      // color, so the content fill sits inside the background.
      this.ComputeRects(out Rect backgroundRect, out Rect contentRect, out Rect imageRect, out Rect textRect);
      drawer.Rect(this.UITransform.MatrixAtomId, backgroundRect, this.customShapeMaterial.Id, shape, AffineTransform2d.Identity, this.backgroundColor);
      drawer.Rect(this.UITransform.MatrixAtomId, contentRect, this.customShapeMaterial.Id, shape, AffineTransform2d.Identity, this.contentColor);
      drawer.Rect(this.UITransform.MatrixAtomId, imageRect, this.iconMaterial.Id, this.icon, AffineTransform2d.Identity, this.iconColor);
      if (!this.HasText)
        return;
      // The text rect is recomputed on every draw from the current text width, so it is reassigned
      // before each label draw.
      this.processedText.UnscaledLocalRect = textRect;
      drawer.Label(this.textMaterial.Id, this.processedText);
    }

    private void RenderSquircle(UIPrimitiveDrawer drawer)
    {
      this.ComputeRects(out Rect backgroundRect, out Rect contentRect, out Rect imageRect, out Rect textRect);
      // Uses the plain white texture so only the colors show, and both squircles share the same
      // corner radius.
      drawer.Squircle(this.UITransform.MatrixAtomId, backgroundRect, this.squircleCornerRadius, UITexture.White, this.backgroundColor);
      drawer.Squircle(this.UITransform.MatrixAtomId, contentRect, this.squircleCornerRadius, UITexture.White, this.contentColor);
      drawer.Rect(this.UITransform.MatrixAtomId, imageRect, this.iconMaterial.Id, this.icon, AffineTransform2d.Identity, this.iconColor);
      if (!this.HasText)
        return;
      this.processedText.UnscaledLocalRect = textRect;
      drawer.Label(this.textMaterial.Id, this.processedText);
    }

    private void RenderRound(UIPrimitiveDrawer drawer)
    {
      this.ComputeRects(out Rect backgroundRect, out Rect contentRect, out Rect imageRect, out Rect textRect);
      // The circles are fitted to the background and content rects, with the colors tinting the
      // plain white texture.
      drawer.Circle(this.UITransform.MatrixAtomId, backgroundRect, UITexture.White, this.backgroundColor);
      drawer.Circle(this.UITransform.MatrixAtomId, contentRect, UITexture.White, this.contentColor);
      drawer.Rect(this.UITransform.MatrixAtomId, imageRect, this.iconMaterial.Id, this.icon, AffineTransform2d.Identity, this.iconColor);
      if (!this.HasText)
        return;
      this.processedText.UnscaledLocalRect = textRect;
      drawer.Label(this.textMaterial.Id, this.processedText);
    }

    /// <summary>
    /// Lays out from left to right: the text comes first, then the shape, which is backgroundSize.x
    /// wide. The widget width is grown to fit both. For example, with text 30, margin 4 and size
    /// 40, the width is 74, the text spans x..x+30 and the shape starts at x+34.
    /// </summary>
    private void ComputeRects(
      out Rect backgroundRect,
      out Rect contentRect,
      out Rect imageRect,
      out Rect textRect)
    {
      float textWidth = this.processedText.ComputeWidth();
      // Without text the margin is dropped, so the total width is the text width plus
      // backgroundSize.x.
      float textMargin = this.HasText ? this.textRightMargin : 0.0f;
      float totalWidth = textWidth + this.backgroundSize.x + textMargin;
      // Keeps the transform's origin and height and replaces only its width with the computed
      // total.
      Rect rect = new Rect(this.UITransform.LocalRect.x, this.UITransform.LocalRect.y, totalWidth, this.UITransform.LocalRect.height);
      textRect = rect;
      // xMax is set to x + textWidth, so the label spans the text width from the rect's left edge.
      textRect.xMax = rect.x + textWidth;
      backgroundRect = rect;
      // Example: x 0, text 30, text margin 4, shapeMargin 2, size 40. The total width is 74, so
      // the background spans 36 to 72 horizontally.
      backgroundRect.xMin += textWidth + textMargin + this.shapeMargin;
      backgroundRect.xMax -= this.shapeMargin;
      backgroundRect.yMin += this.shapeMargin;
      backgroundRect.yMax -= this.shapeMargin;
      contentRect = rect;
      // Same example with thickness 1: the content spans 35 to 73, so it is wider than the
      // background whenever thickness is below shapeMargin.
      contentRect.xMin += (float) ((double) textWidth + (double) textMargin + (double) this.backgroundThickness);
      contentRect.xMax -= this.backgroundThickness;
      contentRect.yMin += this.backgroundThickness;
      contentRect.yMax -= this.backgroundThickness;
      // The icon is positioned from the background rect, not the content rect.
      Rect imageBaseRect = backgroundRect;
      imageRect = imageBaseRect;
      if (this.imageSize != Vector2.zero)
      {
        // Centres on the background: a background from 36 to 72 has centre 54, so an icon width of
        // 20 gives 44 to 64.
        imageRect.xMin = (float) (((double) imageRect.xMin + (double) imageRect.xMax) * 0.5) - this.imageSize.x * 0.5f;
        imageRect.xMax = imageRect.xMin + this.imageSize.x;
        imageRect.yMin = (float) (((double) imageRect.yMin + (double) imageRect.yMax) * 0.5) - this.imageSize.y * 0.5f;
        imageRect.yMax = imageRect.yMin + this.imageSize.y;
      }
      // Setting yMin alone would change the height, so the height is saved and restored, and the
      // offset moves the rect instead of stretching it.
      float height = imageRect.height;
      imageRect.yMin -= this.imageBottomOffset;
      imageRect.height = height;
      // Writes the computed width back to the transform, so the widget's width follows the layout
      // each time it renders.
      this.UITransform.Width = rect.width;
    }

    private ProcessedText CreateNewProcessedText()
    {
      // Builds the label from the current font fields and localized amount text, placed with the
      // transform's current matrix and rect.
      return new ProcessedText((IUIFullscreenView) UIHierarchyManager.Instance.MainFullscreenView, this.UITransform.LocalToGlobalMatrix, this.UITransform.LocalRect, TextUtils.Localize(this.amountText), this.amountLabelFontFamily, this.amountLabelFontFace, this.amountLabelFontSize, this.amountLabelColor, FontRenderingMode.DistanceField, this.textAlignment, true, false, true, 0U, false, false, 0.0f, 0.0f, 0.0f, -1, TextStyle.None, true, true, null);
    }

    /// <summary>
    /// Each set pairs a getter and setter with a style identifier. IconWidth and IconHeight each
    /// write one component of imageSize.
    /// </summary>
    private static class Mutators
    {
      /// <summary>
      /// The int is cast to ShapeType without a range check.
      /// </summary>
      public static readonly MutatorSet<CuriosityCollectibleWidget, int> ShapeType = new MutatorSet<CuriosityCollectibleWidget, int>(StyleItemIdentifiers.ShapeType, (Func<CuriosityCollectibleWidget, int>) (t => (int) t.shapeType), (Action<CuriosityCollectibleWidget, int>) ((t, x) => t.shapeType = (CuriosityCollectibleWidget.ShapeType) x));
      public static readonly MutatorSet<CuriosityCollectibleWidget, UITexture> Shape = new MutatorSet<CuriosityCollectibleWidget, UITexture>(StyleItemIdentifiers.Shape, (Func<CuriosityCollectibleWidget, UITexture>) (t => t.CustomShape), (Action<CuriosityCollectibleWidget, UITexture>) ((t, x) => t.CustomShape = x));
      public static readonly MutatorSet<CuriosityCollectibleWidget, float> ShapeMargin = new MutatorSet<CuriosityCollectibleWidget, float>(StyleItemIdentifiers.ShapeMargin, (Func<CuriosityCollectibleWidget, float>) (t => t.shapeMargin), (Action<CuriosityCollectibleWidget, float>) ((t, x) => t.shapeMargin = x));
      public static readonly MutatorSet<CuriosityCollectibleWidget, Color> BackgroundColor = new MutatorSet<CuriosityCollectibleWidget, Color>(StyleItemIdentifiers.BackgroundColor, (Func<CuriosityCollectibleWidget, Color>) (t => t.backgroundColor), (Action<CuriosityCollectibleWidget, Color>) ((t, x) => t.backgroundColor = x));
      public static readonly MutatorSet<CuriosityCollectibleWidget, float> BackgroundThickness = new MutatorSet<CuriosityCollectibleWidget, float>(StyleItemIdentifiers.BackgroundThickness, (Func<CuriosityCollectibleWidget, float>) (t => t.backgroundThickness), (Action<CuriosityCollectibleWidget, float>) ((t, x) => t.backgroundThickness = x));
      public static readonly MutatorSet<CuriosityCollectibleWidget, Color> ContentColor = new MutatorSet<CuriosityCollectibleWidget, Color>(StyleItemIdentifiers.ContentColor, (Func<CuriosityCollectibleWidget, Color>) (t => t.contentColor), (Action<CuriosityCollectibleWidget, Color>) ((t, x) => t.contentColor = x));
      public static readonly MutatorSet<CuriosityCollectibleWidget, UITexture> IconTexture = new MutatorSet<CuriosityCollectibleWidget, UITexture>(StyleItemIdentifiers.IconTexture, (Func<CuriosityCollectibleWidget, UITexture>) (t => t.icon), (Action<CuriosityCollectibleWidget, UITexture>) ((t, x) => t.icon = x));
      public static readonly MutatorSet<CuriosityCollectibleWidget, Color> IconColor = new MutatorSet<CuriosityCollectibleWidget, Color>(StyleItemIdentifiers.IconColor, (Func<CuriosityCollectibleWidget, Color>) (t => t.iconColor), (Action<CuriosityCollectibleWidget, Color>) ((t, x) => t.iconColor = x));
      public static readonly MutatorSet<CuriosityCollectibleWidget, float> IconWidth = new MutatorSet<CuriosityCollectibleWidget, float>(StyleItemIdentifiers.IconWidth, (Func<CuriosityCollectibleWidget, float>) (t => t.imageSize.x), (Action<CuriosityCollectibleWidget, float>) ((t, x) => t.imageSize.x = x));
      public static readonly MutatorSet<CuriosityCollectibleWidget, float> IconHeight = new MutatorSet<CuriosityCollectibleWidget, float>(StyleItemIdentifiers.IconHeight, (Func<CuriosityCollectibleWidget, float>) (t => t.imageSize.y), (Action<CuriosityCollectibleWidget, float>) ((t, x) => t.imageSize.y = x));
      public static readonly MutatorSet<CuriosityCollectibleWidget, float> BottomAnchorOffset = new MutatorSet<CuriosityCollectibleWidget, float>(Cyrotor.UI.Styles.ItemIdentifiers.BottomAnchorOffset, (Func<CuriosityCollectibleWidget, float>) (t => t.imageBottomOffset), (Action<CuriosityCollectibleWidget, float>) ((t, x) => t.imageBottomOffset = x));
      public static readonly MutatorSet<CuriosityCollectibleWidget, float> CornerRadius = new MutatorSet<CuriosityCollectibleWidget, float>(StyleItemIdentifiers.CornerRadius, (Func<CuriosityCollectibleWidget, float>) (t => t.squircleCornerRadius), (Action<CuriosityCollectibleWidget, float>) ((t, x) => t.squircleCornerRadius = x));
    }

    /// <summary>
    /// The ShapeType mutator stores these as ints 0, 1 and 2, so reordering them changes the
    /// meaning of existing style values.
    /// </summary>
    public enum ShapeType
    {
      Round,
      Squircle,
      Custom,
    }
  }
}
