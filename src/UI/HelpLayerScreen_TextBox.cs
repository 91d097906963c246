/*
 * Places and fills the tooltip box for a help-layer highlight, with an arrow pointing from the box
 * at that highlight. Bind picks two anchors, either fixed ones from the highlight's UITarget or
 * adaptive ones chosen from where the highlight sits relative to the screen centre. It then shows
 * the box, fills the title, description, instruction and category, and positions the box. It
 * follows the highlight's rect-change event until Unbind, which resets every piece of bound state.
 * PostLoad must run before any Bind, because the category lookup reads the database it stores.
 */
using Cyrotor.Framework;
using Cyrotor.Graphics.Mouse;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Input;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Runtime;
using Cyrotor.UI.Text;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class HelpLayerScreen_TextBox : UIShowable
    {
        /// <summary>
        /// Highlight the box is bound to, or null when unbound. Highlights compare themselves
        /// against it to decide whether to end a previous hover or to unbind.
        /// </summary>
        public HelpLayer_AbstractHighlight Highlight;

        [Header("Core Content")]
        [SerializeField]
        private UILabel title;
        [SerializeField]
        private UILabel description;
        [SerializeField]
        private UIScrollView descriptionScrollview;
        [SerializeField]
        private UILabel instruction;

        [Space]
        [Header("Category")]
        [SerializeField]
        private UIAbstractImage categoryImage;
        [SerializeField]
        private UILabel categoryLabel;
        [SerializeField]
        private UITransform anchorArrow;
        [Space]
        [SerializeField]
        private float topPictoOffset = 24f;
        [SerializeField]
        private float scrollingSpeed = 20f;
        /// <summary>
        /// Name of the bound definition. RefreshTitle uses it as fallback text, so RefreshContent
        /// sets it before the title is refreshed.
        /// </summary>
        private StaticString helpLayerElementDefinitionName = StaticString.Empty;
        private HelpLayerAnchor targetAnchor1;
        private HelpLayerAnchor targetAnchor2 = HelpLayerAnchor.Left;
        /// <summary>
        /// Highlight rect at the last placement. RefreshPositionAtTarget skips work when it is
        /// unchanged, and Unbind resets it to zero so the next Bind always places the box.
        /// </summary>
        private Rect lastHighlightGlobalRect = Rect.zero;
        /// <summary>
        /// Category database. It is set in PostLoad and cleared in PreUnload, and RefreshCategory
        /// reads it without a null check.
        /// </summary>
        private IDatabase<HelpLayerCategoryDefinition> allcategoriesDefinitions = null;

        public void Scroll(float scrollAmount)
        {
            // Moves the content transform directly along the vertical axis with no bounds check,
            // so repeated calls can scroll the text past either end.
            UIComponent scrollContent = descriptionScrollview.Content;
            scrollContent.UITransform.Position2D += Vector2.up * scrollAmount * scrollingSpeed;
        }

        public void RefreshContent(HelpLayerElementDefinition definition)
        {
            // Stored first because RefreshTitle reads this field rather than the definition's
            // name.
            helpLayerElementDefinitionName = definition.Name;

            RefreshTitle(definition);
            RefreshDescription(definition);
            RefreshInstruction(definition);
            RefreshCategory(definition);
        }

        public void Bind(HelpLayer_AbstractHighlight highlight)
        {
            HelpLayerAnchor textAnchor1, textAnchor2;

            // Taken by reference so the adaptive-anchor helpers read the highlight's own UITarget
            // field.
            ref UITarget uiTarget = ref highlight.UITarget;
            if (uiTarget.UseAdaptativeTextAnchor)
            {
                if (!TryDetermineAdaptativeAnchor(highlight.UITransform.GlobalRect, ref uiTarget, out textAnchor1, out textAnchor2))
                {
                    // Reached only if the adaptive search leaves an anchor at the -1 sentinel. The
                    // box then falls back to sitting below the target, centred on it.
                    Diagnostics.LogError($"Could not determine adaptative anchors for {uiTarget} using default anchor bottom-center");
                    textAnchor1 = HelpLayerAnchor.Bottom;
                    textAnchor2 = HelpLayerAnchor.Center;
                }
            }
            else
            {
                textAnchor1 = uiTarget.TextPrimaryAnchor;
                textAnchor2 = uiTarget.TextSecondaryAnchor; 
            }

            // Highlight and both anchors must be assigned before positioning, because
            // RefreshPositionAtTarget reads all three.
            Highlight = highlight;
            targetAnchor1 = textAnchor1;
            targetAnchor2 = textAnchor2;

            Show();

            RefreshContent(highlight.Definition);
            RefreshPositionAtTarget();

            // Keeps the box following the highlight as it moves or resizes. Unbind removes this
            // handler.
            highlight.UITransform.GlobalPositionOrSizeChange += Highlight_GlobalPositionOrSizeChange;
        }

        public void UnbindIfStillBound(HelpLayer_AbstractHighlight highlight)
        {
            // Lets a highlight whose hover ends release the box only if no other highlight has
            // bound it since.
            if (Highlight == highlight)
                Unbind();
        }

        public void Unbind()
        {
            if (Highlight != null)
                Highlight.UITransform.GlobalPositionOrSizeChange -= Highlight_GlobalPositionOrSizeChange;

            Hide();
            Highlight = null;
            // -1 is the "no anchor" sentinel, matching the value TryDetermineAdaptativeAnchor
            // starts from. No case in the placement switches matches it.
            targetAnchor1 = (HelpLayerAnchor)(-1);
            targetAnchor2 = (HelpLayerAnchor)(-1);
            helpLayerElementDefinitionName = StaticString.Empty;
            lastHighlightGlobalRect = Rect.zero;
        }

        public void PostLoad()
        {
            allcategoriesDefinitions = Databases.GetDatabase<HelpLayerCategoryDefinition>();
        }

        public void PreUnload()
        {
            allcategoriesDefinitions = null;
        }

        /// <summary>
        /// Places the box beside the highlight rect in three steps. The primary anchor picks the
        /// side and the arrow's orientation, and the secondary anchor aligns the box along the
        /// other axis. The result is then clamped inside the parent, and the arrow is re-aimed at
        /// the highlight's midpoint. Example: highlight x 100–300, y 400–450, box 300×120, arrow
        /// height 16, anchors Top/Center. This gives y = 400−120−16 = 264 and x = 100+(200−300)/2 =
        /// 50, and the arrow X = 200−50 = 150, the box's middle.
        /// </summary>
        private void RefreshPositionAtTarget(bool force = false)
        {
            Rect highlightGlobalRect = Highlight.UITransform.GlobalRect;
            if (!force && lastHighlightGlobalRect == highlightGlobalRect)
                return;

            Vector2 position = Vector2.zero;
            Vector2 textBoxSize = UITransform.WidthHeight;
            Vector2 anchorArrowSize = anchorArrow.WidthHeight;
            // Shown on every placement, since each primary case below positions and rotates it.
            anchorArrow.VisibleSelf = true;
            // Primary anchor: the side of the highlight the box sits on. The gap equals the
            // arrow's height even for Left/Right, because the arrow is rotated a quarter turn
            // there. The arrow goes on the box edge facing the highlight.
            switch (targetAnchor1)
            {
                case HelpLayerAnchor.Top:
                    position.y = highlightGlobalRect.yMin - textBoxSize.y - anchorArrow.Height;
                    anchorArrow.Y = textBoxSize.y + anchorArrowSize.y * 0.5f;
                    anchorArrow.Rotation = new Vector3(0, 0, 0);
                    break;
                case HelpLayerAnchor.Bottom:
                    position.y = highlightGlobalRect.yMax + anchorArrow.Height;
                    anchorArrow.Y = -anchorArrowSize.y * 0.5f;
                    anchorArrow.Rotation = new Vector3(0, 0, 180);
                    break;
                case HelpLayerAnchor.Left:
                    position.x = highlightGlobalRect.xMin - textBoxSize.x - anchorArrow.Height;
                    anchorArrow.X = textBoxSize.x + anchorArrowSize.x * 0.5f;
                    anchorArrow.Rotation = new Vector3(0, 0, 270);
                    break;
                case HelpLayerAnchor.Right:
                    position.x = highlightGlobalRect.xMax + anchorArrow.Height;
                    anchorArrow.X = -anchorArrowSize.x * 0.5f;
                    anchorArrow.Rotation = new Vector3(0, 0, 90);
                    break;
            }

            // Secondary anchor: Left/Right/Top/Bottom line up the matching box edge with the
            // highlight's edge. Center centres the box along the axis the primary anchor left
            // free.
            switch (targetAnchor2)
            {
                case HelpLayerAnchor.Left:
                    position.x = highlightGlobalRect.xMin;
                    break;
                case HelpLayerAnchor.Right:
                    position.x = highlightGlobalRect.xMax - textBoxSize.x;
                    break;
                case HelpLayerAnchor.Top:
                    position.y = highlightGlobalRect.yMin;
                    break;
                case HelpLayerAnchor.Bottom:
                    position.y = highlightGlobalRect.yMax - textBoxSize.y;
                    break;
                case HelpLayerAnchor.Center:
                    switch (targetAnchor1)
                    {
                        case HelpLayerAnchor.Top:
                        case HelpLayerAnchor.Bottom:
                            position.x = highlightGlobalRect.xMin + (highlightGlobalRect.width - textBoxSize.x) * 0.5f;
                            break;
                        case HelpLayerAnchor.Left:
                        case HelpLayerAnchor.Right:
                            position.y = highlightGlobalRect.yMin + (highlightGlobalRect.height - textBoxSize.y) * 0.5f;
                            break;
                    }
                    break;
            }

            // Keeps the box inside the parent horizontally and between topPictoOffset and the
            // parent's bottom vertically. This may pull the box off its computed spot near screen
            // edges.
            position.x = Mathf.Clamp(position.x, 0, UITransform.Parent.Width - UITransform.Width);
            position.y = Mathf.Clamp(position.y, topPictoOffset, UITransform.Parent.Height - UITransform.Height);

            UITransform.Position2D = position;

            // Runs after clamping so the arrow still points at the highlight's centre even when
            // the box was pushed sideways, with the offset measured from the clamped position.
            switch (targetAnchor1)
            {
                case HelpLayerAnchor.Top:
                case HelpLayerAnchor.Bottom:
                    anchorArrow.X = (highlightGlobalRect.xMin + highlightGlobalRect.xMax) * 0.5f - position.x;
                    break;
                case HelpLayerAnchor.Left:
                case HelpLayerAnchor.Right:
                    anchorArrow.Y = (highlightGlobalRect.yMin + highlightGlobalRect.yMax) * 0.5f - position.y;
                    break;
            }

            lastHighlightGlobalRect = highlightGlobalRect;
        }

        private void RefreshTitle(HelpLayerElementDefinition definition)
        {
            bool showTitle = !string.IsNullOrEmpty(definition.Title);
            // An empty title shows the definition name as error text. When GodMode is enabled,
            // that name text is shown even if a title exists.
            title.Text = showTitle && !GodMode.Enabled ? definition.Title : Utils.TextUtils.ErrorText(helpLayerElementDefinitionName.ToString());
        }

        private void RefreshDescription(HelpLayerElementDefinition definition)
        {
            if (string.IsNullOrEmpty(definition.Description))
            {
                // A missing description is flagged inline with the definition's name rather than
                // leaving the label blank.
                description.Text = Utils.TextUtils.ErrorText("Tutorial '" + definition.Name.ToString() + "' is missing a description!");
                return;
            }
            description.Text = definition.Description;
        }

        private void RefreshInstruction(HelpLayerElementDefinition definition)
        {
            bool hasInstruction = !string.IsNullOrEmpty(definition.Instruction);
            // The instruction label is hidden when empty. Its previous text is left in place but
            // not visible.
            instruction.UITransform.VisibleSelf = hasInstruction;

            if (hasInstruction)
                instruction.Text = definition.Instruction;
        }

        private void RefreshCategory(HelpLayerElementDefinition definition)
        {
            // Looks up the category by the definition's element name. The returned definition's
            // name, text colour and footer colour style the footer.
            HelpLayerCategoryDefinition categoryDefinition = allcategoriesDefinitions.GetValue(definition.Category.ElementName);
            categoryLabel.Text = categoryDefinition.DisplayName;
            categoryLabel.Color = categoryDefinition.TextColor;
            categoryImage.Color = categoryDefinition.TextBoxFooterColor;
        }

        /// <summary>
        /// Returns true on both paths, using the UITarget's explicit axis if it defines one.
        /// Otherwise it compares the rect's x,y position, not its centre, with the viewport centre.
        /// Example: viewport 1920×1080 gives centre (960,540). For a rect at (900,100), xDistance
        /// 60 &lt; yDistance 440, so the axis is Horizontal.
        /// </summary>
        private bool TryDetermineMainAnchorAxis(Rect rect, ref UITarget uiTarget, out HelpLayerAnchorAxis mainAnchorAxis)
        {
            if (uiTarget.DefineMainAnchorAxis)
            {
                mainAnchorAxis = uiTarget.MainAnchorAxis;
                return true;
            }

            UIFullscreenView mainFullscreenView = UIHierarchyManager.Instance.MainFullscreenView;
            Rect viewport = mainFullscreenView.Viewport;
            float xCenter = viewport.width / 2;
            float yCenter = viewport.height / 2;

            float xDistance = Mathf.Abs(xCenter - rect.x);
            float yDistance = Mathf.Abs(yCenter - rect.y);
            mainAnchorAxis = xDistance < yDistance ? HelpLayerAnchorAxis.Horizontal : HelpLayerAnchorAxis.Vertical;
            return true;
        }

        /// <summary>
        /// On the Horizontal axis, a target centre right of the viewport centre gives Left,
        /// otherwise Right. The secondary anchor is Center when the x difference is exactly 0,
        /// otherwise Bottom or Top by the y difference. On the Vertical axis, the primary is Bottom
        /// or Top by the y difference, and the secondary is Center, Left or Right by the x
        /// difference.
        /// </summary>
        private bool TryDetermineAdaptativeAnchor(Rect rect, ref UITarget uiTarget, out HelpLayerAnchor primaryAnchor, out HelpLayerAnchor secondaryAnchor)
        {
            primaryAnchor = (HelpLayerAnchor)(-1);
            secondaryAnchor = (HelpLayerAnchor)(-1);

            if (TryDetermineMainAnchorAxis(rect, ref uiTarget, out HelpLayerAnchorAxis mainAxis))
            {
                UIFullscreenView mainFullscreenView = UIHierarchyManager.Instance.MainFullscreenView;
                Rect viewport = mainFullscreenView.Viewport;

                if (mainAxis == HelpLayerAnchorAxis.Horizontal)
                {
                    float xCenter = viewport.width / 2;
                    float xDifference = rect.center.x - xCenter;
                    primaryAnchor = xDifference > 0 ? HelpLayerAnchor.Left : HelpLayerAnchor.Right;

                    float yCenter = viewport.height / 2;
                    float yDifference = rect.center.y - yCenter;
                    secondaryAnchor = xDifference == 0 ? HelpLayerAnchor.Center : yDifference > 0 ? HelpLayerAnchor.Bottom : HelpLayerAnchor.Top;
                }
                else
                {
                    float yCenter = viewport.height / 2;
                    float yDifference = rect.center.y - yCenter;
                    primaryAnchor = yDifference > 0 ? HelpLayerAnchor.Bottom : HelpLayerAnchor.Top;

                    float xCenter = viewport.width / 2;
                    float xDifference = rect.center.x - xCenter;
                    secondaryAnchor = xDifference == 0 ? HelpLayerAnchor.Center : xDifference > 0 ? HelpLayerAnchor.Left : HelpLayerAnchor.Right;
                }
            }

            // Succeeds only when both anchors moved off the -1 sentinel they were initialised to.
            return primaryAnchor != (HelpLayerAnchor)(-1) && secondaryAnchor != (HelpLayerAnchor)(-1);
        }

        private void Highlight_GlobalPositionOrSizeChange(bool positionChanged, bool sizeChanged)
        {
            // Both change flags are ignored, and the cached-rect check inside skips events that
            // leave the rect unchanged.
            RefreshPositionAtTarget();
        }      
    }
}
