/*
 * Draws a unit's attribute panel: up to three level icons, a unit type icon, and an era shown as a
 * Roman numeral label, each with its own gradient-filled dropshadow. The panel's local rect is
 * split into NumberOfLevels equal bands. ComputeRectsAndSetupAllAtoms derives every sub-rect from
 * the transform's local rect and then writes them into preallocated UI atoms, which Render only
 * draws. Public setters and style mutators write the backing fields, and some of them also refresh
 * only the atoms that depend on the changed value. Atoms and text are rebuilt only while the
 * widget is loaded.
 */
using System;
using Cyrotor.Graphics.Text;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Styles.Scene;
using Cyrotor.UI.Text;
using Cyrotor.UI.Timeline;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    /// <summary>
    /// Runs in edit mode, so Load, OnValidate and Render also run in the editor and inspector edits
    /// show up right away.
    /// </summary>
    [ExecuteInEditMode]
    public class UnitItemAttributes : UIWidget, IUIResolutionDependent
    {
        /// <summary>
        /// Serves as both the highest level and the number of equal vertical bands the panel height
        /// is divided into, so changing it moves every computed rect and resizes levelDatas.
        /// </summary>
        private const int NumberOfLevels = 3;

        /// <summary>
        /// Material id used only to resolve levelIconResolvedMaterial in Load and OnValidate;
        /// Render passes the resolved material, not this id.
        /// </summary>
        [SerializeField]
        [UIMaterialId(UIPrimitiveType.Rect)]
        private UIMaterialId levelIconMaterial;

        /// <summary>
        /// Null while unloaded; Load and OnValidate resolve it again from levelIconMaterial.
        /// </summary>
        private Material levelIconResolvedMaterial;

        /// <summary>
        /// Gradient applied to each level icon atom; a null gradient gives GradientId -1.
        /// </summary>
        [SerializeField]
        private UIGradient.Reference levelGradient;

        [SerializeField]
        [UIMaterialId(UIPrimitiveType.Rect)]
        private UIMaterialId unitTypeIconMaterial;

        private Material unitTypeIconResolvedMaterial;

        [SerializeField]
        private FontFamily eraLabelFontFamily;

        [SerializeField]
        private FontFace eraLabelFontFace;

        /// <summary>
        /// One gradient shared by every dropshadow atom: the unit type, the era label and each
        /// drawn level.
        /// </summary>
        [SerializeField]
        private UIGradient.Reference fakeDropshadows;

        /// <summary>
        /// Built from the era and the era label fonts in Load and again in OnValidate, and set to
        /// null in Unload, which is why every use of it is guarded by Loaded.
        /// </summary>
        [NonSerialized]
        private ProcessedText processedText;

        [Header("Level")]
        [SerializeField]
        private UITexture levelIcon = UITexture.None;
        /// <summary>
        /// When false, Render skips the level icons and their shadows, but their atoms are still
        /// set up.
        /// </summary>
        [SerializeField]
        private bool showLevel = true;

        [Header("Attributes Data")]
        [SerializeField]
        [Range(0, 3)]
        private int level;
        /// <summary>
        /// Number of level icons drawn; Render and the level setup loops iterate only over the
        /// first Level entries of levelDatas.
        /// </summary>
        public int Level
        {
            get
            {
                return level;
            }
            set
            {
                // Out-of-range values are pinned rather than rejected: setting 5 stores 3, and
                // setting -1 stores 0, which draws no level icons.
                level = Mathf.Clamp(value, 0, NumberOfLevels);
                // Rects are recomputed before the atoms are refreshed, so icons for a newly
                // reached level are placed in rects computed for them.
                if (Loaded)
                {
                    ComputeRectsAndSetupAllAtoms();
                }
            }
        }

        [Header("Unit Type")]
        [SerializeField]
        private UITexture unitTypeIcon = UITexture.None;
        public UITexture UnitTypeIcon
        {
            get
            {
                return unitTypeIcon;
            }
            set
            {
                unitTypeIcon = value;
            }
        }

        [Header("Era")]
        [SerializeField]
        [Range(0, 5)]
        private int era;

        [SerializeField]
        private bool isEmblematicUnit;

        [SerializeField]
        [Range(0, 1)]
        [Tooltip("Relative to the Width of the Attribute panel")]
        private float eraLabelRelativeWidth = 1f;
        [SerializeField]
        [Range(0, 1)]
        [Tooltip("Relative to the Height of a third of the Attribute panel")]
        private float eraLabelRelativeHeight = 1f;

        /// <summary>
        /// Era shown as a Roman numeral in the era label; the Inspector range and the setter both
        /// keep it within 0 to 5.
        /// </summary>
        public int Era
        {
            get
            {
                return era;
            }
            set
            {
                // The comparison uses the unclamped value, so with era 5, setting 7 still enters,
                // clamps back to 5 and reassigns the same text.
                if (era != value)
                {
                    era = Mathf.Clamp(value, 0, 5);
                    if (Loaded)
                    {
                        // Only the text content changes here; the label rect and font settings
                        // stay as CreateNewProcessedText built them.
                        processedText.RawText = FormatUtils.ToRoman(era);
                    }
                }
            }
        }

        #region Style
        /// <summary>
        /// Tint of the unit type icon; setting it while loaded rebuilds only the unit type atom,
        /// not its dropshadow.
        /// </summary>
        private Color UnitTypeIconColor
        {
            get
            {
                return unitTypeColor;
            }
            set
            {
                unitTypeColor = value;
                if (Loaded)
                {
                    SetupUnitTypeAtom();
                }
            }
        }

        /// <summary>
        /// Fill of the era label squircle; Render draws it only for emblematic units.
        /// </summary>
        private Color EraLabelBackgroundColor
        {
            get
            {
                return eraLabelBackgroundColor;
            }
            set
            {
                eraLabelBackgroundColor = value;
                if (Loaded)
                {
                    SetupEraLabelBackgroundAtom();
                }
            }
        }

        /// <summary>
        /// Color of the era label border squircle, which Render also draws only for emblematic
        /// units.
        /// </summary>
        private Color EraLabelBorderColor
        {
            get
            {
                return eraLabelBorderColor;
            }
            set
            {
                eraLabelBorderColor = value;
                if (Loaded)
                {
                    SetupEraLabelBorderAtom();
                }
            }
        }

        /// <summary>
        /// Goes into the border atom's StrokeWidth, so only the border atom is refreshed.
        /// </summary>
        private float EraLabelBorderThickness
        {
            get
            {
                return eraLabelBorderThickness;
            }
            set
            {
                eraLabelBorderThickness = value;
                if (Loaded)
                {
                    SetupEraLabelBorderAtom();
                }
            }
        }

        /// <summary>
        /// The radius is shared by the background and border squircles, so both atoms are rebuilt
        /// so that they keep matching.
        /// </summary>
        private float EraLabelCornerRadius
        {
            get
            {
                return eraLabelCornerRadius;
            }
            set
            {
                eraLabelCornerRadius = value;
                if (Loaded)
                {
                    SetupEraLabelBackgroundAtom();
                    SetupEraLabelBorderAtom();
                }
            }
        }
        /// <summary>
        /// Unlike the color setters, this one has no Loaded check before rebuilding the level
        /// atoms.
        /// </summary>
        private UITexture LevelIcon
        {
            get
            {
                return levelIcon;
            }
            set
            {
                levelIcon = value;

                SetupLevelsAtoms();
            }
        }

        /// <summary>
        /// Reads and writes go through the serialized gradient reference, so the value is held in
        /// levelGradient and nowhere else.
        /// </summary>
        private UIGradient LevelGradient
        {
            get
            {
                return levelGradient.GetValue();
            }
            set
            {
                // The incoming gradient's buffer is invalidated before it is stored, and the level
                // atoms are then rebuilt to pick up its atom index.
                value?.InvalidateBufferContent();
                levelGradient.SetValue(value);

                SetupLevelsAtoms();
            }
        }

        /// <summary>
        /// Changing this gradient touches the unit type, era label and level dropshadow atoms,
        /// because all of them read its atom index.
        /// </summary>
        private UIGradient FakeDropshadows
        {
            get
            {
                return fakeDropshadows.GetValue();
            }
            set
            {
                value?.InvalidateBufferContent();
                fakeDropshadows.SetValue(value);

                SetupUnitTypeDropshadowAtom();
                SetupEraLabelDropshadowAtom();
                SetupLevelsDropshadowsAtoms();
            }
        }

        /// <summary>
        /// Style item names registered for the properties that only this widget has; the shared
        /// border, corner, color and font items use the common identifier classes.
        /// </summary>
        private static class StyleItemIdentifier
        {
            public static readonly StaticString LevelIcon = "Level Icon";
            public static readonly StaticString LevelGradient = "Level Gradient";
            public static readonly StaticString UnitTypeColor = "Unit Type Color";
            public static readonly StaticString EraLabelRelativeWidth = "Era Label Relative Width";
            public static readonly StaticString EraLabelRelativeHeight = "Era Label Relative Height";
        }

        /// <summary>
        /// Each mutator pairs a style item with a getter and a setter on the widget. Setters that
        /// go through a property refresh atoms at once, while setters that write a field only
        /// affect output after the next rect recompute, text rebuild or atom setup.
        /// </summary>
        private static class Mutators
        {
            /// <summary>
            /// Writes the field directly, bypassing the LevelIcon property, so the level atoms keep
            /// their old texture coordinates until they are next set up.
            /// </summary>
            public static readonly MutatorSet<UnitItemAttributes, UITexture> LevelIcon = new MutatorSet<UnitItemAttributes, UITexture>(UnitItemAttributes.StyleItemIdentifier.LevelIcon, (UnitItemAttributes t) => t.levelIcon, delegate (UnitItemAttributes t, UITexture x)
            {
                t.levelIcon = x;
            });

            public static readonly MutatorSet<UnitItemAttributes, UIGradient> LevelGradient = new MutatorSet<UnitItemAttributes, UIGradient>(UnitItemAttributes.StyleItemIdentifier.LevelGradient, (UnitItemAttributes t) => t.LevelGradient, delegate (UnitItemAttributes t, UIGradient x)
            {
                t.LevelGradient = x;
            });

            public static readonly MutatorSet<UnitItemAttributes, Color> UnitTypeColor = new MutatorSet<UnitItemAttributes, Color>(UnitItemAttributes.StyleItemIdentifier.UnitTypeColor, (UnitItemAttributes t) => t.unitTypeColor, delegate (UnitItemAttributes t, Color x)
            {
                t.UnitTypeIconColor = x;
            });

            /// <summary>
            /// Only read by ComputeEraLabelRect, so a new width takes effect on the next
            /// ComputeRectsAndSetupAllAtoms, for example after a local rect change or OnValidate.
            /// </summary>
            public static readonly MutatorSet<UnitItemAttributes, float> EraLabelRelativeWidth = new MutatorSet<UnitItemAttributes, float>(UnitItemAttributes.StyleItemIdentifier.EraLabelRelativeWidth, (UnitItemAttributes t) => t.eraLabelRelativeWidth, delegate (UnitItemAttributes t, float x)
            {
                t.eraLabelRelativeWidth = x;
            });

            public static readonly MutatorSet<UnitItemAttributes, float> EraLabelRelativeHeight = new MutatorSet<UnitItemAttributes, float>(UnitItemAttributes.StyleItemIdentifier.EraLabelRelativeHeight, (UnitItemAttributes t) => t.eraLabelRelativeHeight, delegate (UnitItemAttributes t, float x)
            {
                t.eraLabelRelativeHeight = x;
            });

            public static readonly MutatorSet<UnitItemAttributes, float> BorderThickness = new MutatorSet<UnitItemAttributes, float>(StyleItemIdentifiers.BorderThickness, (UnitItemAttributes t) => t.eraLabelBorderThickness, delegate (UnitItemAttributes t, float x)
            {
                t.EraLabelBorderThickness = x;
            });

            /// <summary>
            /// Writes the field directly, so the squircle atoms keep the previous radius until the
            /// next SetupAllAtoms.
            /// </summary>
            public static readonly MutatorSet<UnitItemAttributes, float> CornerRadius = new MutatorSet<UnitItemAttributes, float>(StyleItemIdentifiers.CornerRadius, (UnitItemAttributes t) => t.eraLabelCornerRadius, delegate (UnitItemAttributes t, float x)
            {
                t.eraLabelCornerRadius = x;
            });

            public static readonly MutatorSet<UnitItemAttributes, Color> BorderColor = new MutatorSet<UnitItemAttributes, Color>(StyleItemIdentifiers.BorderColor, (UnitItemAttributes t) => t.eraLabelBorderColor, delegate (UnitItemAttributes t, Color x)
            {
                t.EraLabelBorderColor = x;
            });

            public static readonly MutatorSet<UnitItemAttributes, Color> BackgroundColor = new MutatorSet<UnitItemAttributes, Color>(StyleItemIdentifiers.BackgroundColor, (UnitItemAttributes t) => t.eraLabelBackgroundColor, delegate (UnitItemAttributes t, Color x)
            {
                t.EraLabelBackgroundColor = x;
            });

            /// <summary>
            /// Text color and the font mutators below only feed CreateNewProcessedText, so they
            /// show once the ProcessedText is rebuilt in Load or OnValidate.
            /// </summary>
            public static readonly MutatorSet<UnitItemAttributes, Color> TextColor = new MutatorSet<UnitItemAttributes, Color>(StyleItemIdentifiers.TextColor, (UnitItemAttributes t) => t.eraLabelColor, delegate (UnitItemAttributes t, Color x)
            {
                t.eraLabelColor = x;
            });

            public static readonly MutatorSet<UnitItemAttributes, FontFamily> FontFamily = new MutatorSet<UnitItemAttributes, FontFamily>(Cyrotor.UI.Styles.ItemIdentifiers.FontFamily, (UnitItemAttributes t) => t.eraLabelFontFamily, delegate (UnitItemAttributes t, FontFamily x)
            {
                t.eraLabelFontFamily = x;
            });

            public static readonly MutatorSet<UnitItemAttributes, FontFace> FontFace = new MutatorSet<UnitItemAttributes, FontFace>(Cyrotor.UI.Styles.ItemIdentifiers.FontFace, (UnitItemAttributes t) => t.eraLabelFontFace, delegate (UnitItemAttributes t, FontFace x)
            {
                t.eraLabelFontFace = x;
            });

            public static readonly MutatorSet<UnitItemAttributes, uint> FontSize = new MutatorSet<UnitItemAttributes, uint>(Cyrotor.UI.Styles.ItemIdentifiers.FontSize, (UnitItemAttributes t) => t.eraLabelFontSize, delegate (UnitItemAttributes t, uint x)
            {
                t.eraLabelFontSize = x;
            });
        }

        /// <summary>
        /// Era label style values; serialized so they can also be set in the Inspector, and
        /// overwritten by the mutators when a style applies.
        /// </summary>
        [SerializeField]
        private uint eraLabelFontSize = 24;
        [SerializeField]
        private Color eraLabelColor = Color.white;
        [SerializeField]
        private Color eraLabelBorderColor = Color.white;
        [SerializeField]
        private float eraLabelBorderThickness = 3;
        [SerializeField]
        private Color eraLabelBackgroundColor = Color.white;
        [SerializeField]
        private float eraLabelCornerRadius = 3;

        #endregion
        /// <summary>
        /// Text positioning depends on the view's resolution, so the ProcessedText is notified;
        /// icon atoms are left alone.
        /// </summary>
        public void OnResolutionChanged(float oldWidth, float oldHeight, float newWidth, float newHeight)
        {
            if (Loaded)
            {
                processedText.OnPositioningContextChanged();
            }
        }

        [SerializeField]
        private Color unitTypeColor = Color.white;

        /// <summary>
        /// Registers every mutator with the style system; each one maps a style item name onto one
        /// of this widget's values.
        /// </summary>
        [MutatorsProvider]
        private static void LoadStyles(MutatorsReceiver receiver)
        {
            receiver.Add<UnitItemAttributes, UITexture>(Mutators.LevelIcon);
            receiver.Add<UnitItemAttributes>(Mutators.LevelGradient);
            receiver.Add<UnitItemAttributes, Color>(Mutators.UnitTypeColor);
            receiver.Add<UnitItemAttributes, float>(Mutators.EraLabelRelativeWidth);
            receiver.Add<UnitItemAttributes, float>(Mutators.EraLabelRelativeHeight);

            receiver.Add<UnitItemAttributes, float>(Mutators.BorderThickness);
            receiver.Add<UnitItemAttributes, float>(Mutators.CornerRadius);
            receiver.Add<UnitItemAttributes, Color>(Mutators.BorderColor);
            receiver.Add<UnitItemAttributes, Color>(Mutators.BackgroundColor);
            receiver.Add<UnitItemAttributes, Color>(Mutators.TextColor);
            receiver.Add<UnitItemAttributes>(Mutators.FontFamily);
            receiver.Add<UnitItemAttributes, FontFace>(Mutators.FontFace);
            receiver.Add<UnitItemAttributes, uint>(Mutators.FontSize);
        }
        /// <summary>
        /// Builds the era text in the era label rect, positioned by the transform's current
        /// local-to-global matrix and centered in that rect. The content is the Roman numeral for
        /// the current era, and the text uses the era label font, size and color.
        /// </summary>
        private ProcessedText CreateNewProcessedText()
        {
            Rect eraLabelLocalRect = ComputeEraLabelRect();
            string raw = FormatUtils.ToRoman(era);
            return new ProcessedText(UIHierarchyManager.Instance.MainFullscreenView, UITransform.LocalToGlobalMatrix, eraLabelLocalRect, raw, eraLabelFontFamily, eraLabelFontFace, eraLabelFontSize, eraLabelColor, FontRenderingMode.WithHinting, Cyrotor.UI.Alignment.CenterCenter, wordWrap: true, ignoreTags: false, enableEmojis: true, 0u, keepEmojisRatio: false, scaleEmojisSingleLineOnly: false, 0f, 0f, 0f, 1, TextStyle.Normal, cacheShapedText: true, cacheRenderedText: true, null);
        }

        /// <summary>
        /// Puts the label in the band that ends at yMax, starting at that band's lower edge and
        /// taking labelHeight of it, centered horizontally. Example: a rect 60 wide and 90 tall,
        /// with relative width 0.5 and height 1, gives levelHeight 30. The label then runs from
        /// yMax-30 to yMax and has width 30, with xMin moved right by 30-15=15.
        /// </summary>
        private Rect ComputeEraLabelRect()
        {
            Rect rect = UITransform.LocalRect;
            Rect result = rect;
            float levelHeight = rect.height / (float)NumberOfLevels;
            float labelWidth = rect.width * eraLabelRelativeWidth;
            float labelHeight = levelHeight * eraLabelRelativeHeight;
            result.yMin = rect.yMax - levelHeight;
            result.yMax = result.yMin + labelHeight;
            // Adds half the free width to xMin before fixing the width, which centers the label;
            // setting xMax after xMin keeps the width exactly labelWidth.
            result.xMin += rect.width * 0.5f - labelWidth * 0.5f;
            result.xMax = result.xMin + labelWidth;
            return result;
        }

        /// <summary>
        /// Lays the three bands out in order: the era label band, then the unit type band just
        /// below the label's yMin, then whatever is left toward yMin for the levels. The atoms are
        /// filled afterwards so that they read the new rects.
        /// </summary>
        private void ComputeRectsAndSetupAllAtoms()
        {
            Rect localRect = UITransform.LocalRect;

            eraLabelRect = ComputeEraLabelRect();

            float levelHeight = localRect.height / (float)NumberOfLevels;
            unitTypeRect = localRect;
            // The unit type band is anchored to the era label's yMin rather than to its own third,
            // so the band depends only on levelHeight and not on eraLabelRelativeHeight.
            unitTypeRect.yMax = eraLabelRect.yMin;
            unitTypeRect.yMin = unitTypeRect.yMax - levelHeight;
            // The asset is requested before WidthHeight is read, because the aspect ratio below
            // comes from it.
            unitTypeIcon.RequestAsset();
            // Keeps the icon's aspect ratio at the band height. Example: a 64x32 icon in a band 30
            // high gives a width of 60, and a square icon gives 30, centered by the next line's
            // offset.
            float unitTypeFitWidth = unitTypeIcon.WidthHeight.x / unitTypeIcon.WidthHeight.y * unitTypeRect.height;
            unitTypeRect.xMin += unitTypeRect.width * 0.5f - unitTypeFitWidth * 0.5f;
            unitTypeRect.width = unitTypeFitWidth;

            Rect localLevelsRect = localRect;
            // The levels area spans from the panel's yMin up to the unit type band, so with
            // consistent bands it is one third of the height.
            localLevelsRect.yMax = unitTypeRect.yMin;
            ComputeLevelsRects(localLevelsRect);

            SetupAllAtoms();
        }

        /// <summary>
        /// One slot per possible level. Atoms are allocated for all three up front, so changing
        /// Level never allocates or frees atoms.
        /// </summary>
        private readonly LevelData[] levelDatas = new LevelData[NumberOfLevels];

        /// <summary>
        /// Icons are squares with a side of half the area's width, laid out by the current level.
        /// Level 0 or any other value writes no rects, and the slots above level keep stale rects
        /// that are never drawn.
        /// </summary>
        private void ComputeLevelsRects(Rect levelsRect)
        {
            float iconSquareSize = levelsRect.width * 0.5f;
            switch (level)
            {
                case 1:
                    {
                        Rect tmpRect = levelsRect;
                        tmpRect.yMin = tmpRect.yMax - iconSquareSize;
                        tmpRect.xMin += levelsRect.width * 0.5f - iconSquareSize * 0.5f;
                        tmpRect.width = iconSquareSize;
                        levelDatas[0].Rect = tmpRect;
                        break;
                    }

                case 2:
                    {
                        Rect tmpRect = levelsRect;
                        tmpRect.yMin = tmpRect.yMax - iconSquareSize;
                        // With a width of 60 the side is 30, so the first icon starts at xMin+0
                        // and the second at xMin+30; the pair fills the width with no gap.
                        tmpRect.xMin += levelsRect.width * 0.25f - iconSquareSize * 0.5f;
                        tmpRect.width = iconSquareSize;
                        levelDatas[0].Rect = tmpRect;

                        tmpRect = levelsRect;
                        // yMin is taken from the first icon, whose yMax is still levelsRect.yMax,
                        // so both icons end up on the same row.
                        tmpRect.yMin = levelDatas[0].Rect.yMax - iconSquareSize;
                        tmpRect.xMin += levelsRect.width * 0.75f - iconSquareSize * 0.5f;
                        tmpRect.width = iconSquareSize;
                        levelDatas[1].Rect = tmpRect;
                        break;
                    }

                case 3:
                    {
                        Rect tmpRect = levelsRect;
                        tmpRect.yMin = tmpRect.yMax - iconSquareSize;
                        tmpRect.xMin += levelsRect.width * 0.25f - iconSquareSize * 0.5f;
                        tmpRect.width = iconSquareSize;
                        levelDatas[0].Rect = tmpRect;

                        tmpRect = levelsRect;
                        tmpRect.yMin = tmpRect.yMax - iconSquareSize;
                        tmpRect.xMin += levelsRect.width * 0.75f - iconSquareSize * 0.5f;
                        tmpRect.width = iconSquareSize;
                        levelDatas[1].Rect = tmpRect;

                        tmpRect = levelsRect;
                        // The third icon is stacked against the row of the first two, toward yMin,
                        // and centered like the single icon of case 1.
                        tmpRect.yMax = levelDatas[1].Rect.yMin;
                        // yMin is placed one icon size below yMax, so the upper icon ends exactly
                        // where the lower row begins.
                        tmpRect.yMin = tmpRect.yMax - iconSquareSize;
                        tmpRect.xMin += levelsRect.width * 0.5f - iconSquareSize * 0.5f;
                        tmpRect.width = iconSquareSize;
                        levelDatas[2].Rect = tmpRect;
                        break;
                    }
            }
        }

        /// <summary>
        /// Cached sub-rects in local space. The era label rect is also pushed into the
        /// ProcessedText when the local rect changes.
        /// </summary>
        private Rect unitTypeRect = Rect.zero;
        private Rect eraLabelRect = Rect.zero;

        /// <summary>
        /// Atom handles start as Invalid, are filled by AllocateAtoms and are reset through
        /// Deallocate's ref parameter.
        /// </summary>
        private UIAtomId unitTypeAtomId = UIAtomId.Invalid;
        private UIAtomId unitTypeDropshadowAtomId = UIAtomId.Invalid;
        private UIAtomId eraLabelBackgroundAtomId = UIAtomId.Invalid;
        private UIAtomId eraLabelBorderAtomId = UIAtomId.Invalid;
        private UIAtomId eraLabelDropshadowAtomId = UIAtomId.Invalid;

        /// <summary>
        /// Order matters here: the text needs the loaded view and the transform matrix, and the
        /// atoms are set up only after the materials are resolved, so Render has everything it
        /// uses.
        /// </summary>
        protected override void Load()
        {
            // The fullscreen view is loaded before CreateNewProcessedText passes it to the
            // ProcessedText constructor.
            UIHierarchyManager.Instance.MainFullscreenView.LoadIfNecessary();

            base.Load();

            processedText = CreateNewProcessedText();

            unitTypeIconResolvedMaterial = UIMaterialCollection.ResolveMaterial(UIPrimitiveType.Rect, 0, unitTypeIconMaterial.Id);
            levelIconResolvedMaterial = UIMaterialCollection.ResolveMaterial(UIPrimitiveType.Rect, 0, levelIconMaterial.Id);

            ComputeRectsAndSetupAllAtoms();
        }

        /// <summary>
        /// References are cleared before the base unload; afterwards the Loaded checks keep setters
        /// away from the null processedText.
        /// </summary>
        protected override void Unload()
        {
            processedText = null;
            unitTypeIconResolvedMaterial = null;
            levelIconResolvedMaterial = null;

            base.Unload();
        }

        /// <summary>
        /// Allocates eleven atoms: five for the unit type and era label, plus an icon and a
        /// dropshadow for each of the three level slots, whatever the current level.
        /// </summary>
        protected override void AllocateAtoms()
        {
            base.AllocateAtoms();

            unitTypeAtomId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
            unitTypeDropshadowAtomId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
            // The era background and border are squircles, and they must be freed from the same
            // squircle container in DeallocateAtoms.
            eraLabelBackgroundAtomId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
            eraLabelBorderAtomId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
            eraLabelDropshadowAtomId = UIAtomContainer<UIPrimitiveRectData>.Allocate();

            for (int i = 0; i < NumberOfLevels; i++)
            {
                levelDatas[i].IconAtomId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
                levelDatas[i].DropshadowAtomId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
            }
        }

        /// <summary>
        /// Frees each id from the container it was allocated from, then runs the base last,
        /// reversing the allocation order.
        /// </summary>
        protected override void DeallocateAtoms()
        {
            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref unitTypeAtomId);
            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref unitTypeDropshadowAtomId);
            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref eraLabelBackgroundAtomId);
            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref eraLabelBorderAtomId);
            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref eraLabelDropshadowAtomId);

            for (int i = 0; i < NumberOfLevels; i++)
            {
                // The ids are passed by ref into the array element itself, so the reset handles
                // stay in levelDatas instead of in a struct copy.
                UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref levelDatas[i].IconAtomId);
                UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref levelDatas[i].DropshadowAtomId);
            }

            base.DeallocateAtoms();
        }

        /// <summary>
        /// Rebuilds everything an Inspector edit may have touched: gradient buffers, the text with
        /// its fonts and sizes, both resolved materials, then all rects and atoms.
        /// </summary>
        protected override void OnValidate()
        {
            base.OnValidate();

            if (Loaded)
            {
                LevelGradient?.InvalidateBufferContent();
                FakeDropshadows?.InvalidateBufferContent();

                processedText = CreateNewProcessedText();
                unitTypeIconResolvedMaterial = UIMaterialCollection.ResolveMaterial(UIPrimitiveType.Rect, 0, unitTypeIconMaterial.Id);
                levelIconResolvedMaterial = UIMaterialCollection.ResolveMaterial(UIPrimitiveType.Rect, 0, levelIconMaterial.Id);
                ComputeRectsAndSetupAllAtoms();
            }
        }

        /// <summary>
        /// Only the text needs the new matrix; the atoms store the transform's MatrixAtomId index,
        /// so they follow moves without being rebuilt.
        /// </summary>
        protected sealed override void OnTransformGlobalPositionChanged()
        {
            if (Loaded)
            {
                processedText.UpdateLocalToGlobalMatrix(UITransform.LocalToGlobalMatrix);
            }
        }

        /// <summary>
        /// The icon and label rects are recomputed for the new local rect, and the text follows
        /// the era label rect.
        /// </summary>
        protected sealed override void OnTransformLocalRectChanged()
        {
            if (Loaded)
            {
                ComputeRectsAndSetupAllAtoms();
                // The ProcessedText gets the eraLabelRect just recomputed by the call above, so
                // the text and its background stay aligned.
                processedText.UnscaledLocalRect = eraLabelRect;
            }
        }

        /// <summary>
        /// Draw order sets the layering. Each shadow goes before its icon, and the era label stacks
        /// background, shadow, border and then text. The era label group is skipped entirely when
        /// the text is null or empty.
        /// </summary>
        protected override void Render(UIPrimitiveDrawer drawer)
        {
            if (showLevel)
            {
                // Bounded by level, not NumberOfLevels, so slots above the current level are never
                // drawn.
                for (int i = 0; i < level; i++)
                {
                    drawer.Rect(ref levelDatas[i].DropshadowAtomId);
                    drawer.Rect(ref levelDatas[i].IconAtomId, levelIcon, levelIconResolvedMaterial);
                }
            }

            drawer.Rect(ref unitTypeDropshadowAtomId);
            unitTypeIcon.RequestAsset();
            drawer.Rect(ref unitTypeAtomId, unitTypeIcon, unitTypeIconResolvedMaterial);

            // The background and border squircles appear only for emblematic units, while the
            // dropshadow and text are drawn for every unit.
            if (!string.IsNullOrEmpty(processedText.RawText))
            {
                if (isEmblematicUnit)
                {
                    drawer.Squircle(ref eraLabelBackgroundAtomId);
                }
                drawer.Rect(ref eraLabelDropshadowAtomId);
                if (isEmblematicUnit)
                {
                    drawer.Squircle(ref eraLabelBorderAtomId);
                }

                drawer.Label(StaticString.Empty, processedText);
            }
        }

        #region Atoms
        /// <summary>
        /// Writes all atom data from the current rects and style values. The level setups cover
        /// only the first Level slots, so callers must compute rects first, as
        /// ComputeRectsAndSetupAllAtoms does.
        /// </summary>
        private void SetupAllAtoms()
        {
            SetupUnitTypeAtom();
            SetupUnitTypeDropshadowAtom();
            SetupEraLabelBackgroundAtom();
            SetupEraLabelBorderAtom();
            SetupEraLabelDropshadowAtom();
            SetupLevelsAtoms();
            SetupLevelsDropshadowsAtoms();
        }

        /// <summary>
        /// The texture asset is requested so that its Coordinates are available before they are
        /// copied into the atom; the icon is tinted with unitTypeColor and has no gradient.
        /// </summary>
        private void SetupUnitTypeAtom()
        {
            unitTypeIcon.RequestAsset();
            UIPrimitiveRectData data = new UIPrimitiveRectData
            {
                Position = unitTypeRect,
                Texcoords = unitTypeIcon.Coordinates,
                Color = unitTypeColor,
                TexTransform = AffineTransform2d.Identity,
                TexSlicingSize = RectMargins.None,
                TexSlicingUvs = RectMargins.None,
                TransformId = UITransform.MatrixAtomId.Index,
                GradientId = -1,
                StrokeWidth = -1,
                MaterialPropertyOverridesId = -1,
                Flags = 0
            };
            UIAtomContainer<UIPrimitiveRectData>.SetData(ref unitTypeAtomId, ref data);
        }

        /// <summary>
        /// Covers the same rect as the unit type icon, filled white and shaded by the shared
        /// FakeDropshadows gradient; with no gradient it falls back to GradientId -1.
        /// </summary>
        private void SetupUnitTypeDropshadowAtom()
        {
            UIPrimitiveRectData data = new UIPrimitiveRectData
            {
                Position = unitTypeRect,
                Texcoords = UITexture.White.Coordinates,
                Color = Color.white,
                TexTransform = AffineTransform2d.Identity,
                TexSlicingSize = RectMargins.None,
                TexSlicingUvs = RectMargins.None,
                TransformId = UITransform.MatrixAtomId.Index,
                GradientId = FakeDropshadows?.GetAtomId().Index ?? -1,
                StrokeWidth = -1,
                MaterialPropertyOverridesId = -1,
                Flags = 0
            };
            UIAtomContainer<UIPrimitiveRectData>.SetData(ref unitTypeDropshadowAtomId, ref data);
        }

        /// <summary>
        /// A white-textured squircle in the era label rect with the shared corner radius on all
        /// four corners.
        /// </summary>
        private void SetupEraLabelBackgroundAtom()
        {
            UIPrimitiveSquircleData data = new UIPrimitiveSquircleData
            {
                Position = eraLabelRect,
                Texcoords = UITexture.White.Coordinates,
                Color = eraLabelBackgroundColor,
                TexTransform = AffineTransform2d.Identity,
                TransformId = UITransform.MatrixAtomId.Index,
                GradientId = -1,
                CornerRadiuses = new Vector4(eraLabelCornerRadius, eraLabelCornerRadius, eraLabelCornerRadius, eraLabelCornerRadius),
                StrokeWidth = -1,
                MaterialPropertyOverridesId = -1
            };
            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref eraLabelBackgroundAtomId, ref data);
        }

        /// <summary>
        /// Has the same rect and radius as the background atom and differs only in color and in
        /// StrokeWidth, which comes from eraLabelBorderThickness.
        /// </summary>
        private void SetupEraLabelBorderAtom()
        {
            UIPrimitiveSquircleData data = new UIPrimitiveSquircleData
            {
                Position = eraLabelRect,
                Texcoords = UITexture.White.Coordinates,
                Color = eraLabelBorderColor,
                TexTransform = AffineTransform2d.Identity,
                TransformId = UITransform.MatrixAtomId.Index,
                GradientId = -1,
                CornerRadiuses = new Vector4(eraLabelCornerRadius, eraLabelCornerRadius, eraLabelCornerRadius, eraLabelCornerRadius),
                StrokeWidth = eraLabelBorderThickness,
                MaterialPropertyOverridesId = -1
            };
            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref eraLabelBorderAtomId, ref data);
        }

        /// <summary>
        /// Covers the whole era label rect, not the text bounds, with the shared dropshadow
        /// gradient.
        /// </summary>
        private void SetupEraLabelDropshadowAtom()
        {
            UIPrimitiveRectData data = new UIPrimitiveRectData
            {
                Position = eraLabelRect,
                Texcoords = UITexture.White.Coordinates,
                Color = Color.white,
                TexTransform = AffineTransform2d.Identity,
                TexSlicingSize = RectMargins.None,
                TexSlicingUvs = RectMargins.None,
                TransformId = UITransform.MatrixAtomId.Index,
                GradientId = FakeDropshadows?.GetAtomId().Index ?? -1,
                StrokeWidth = -1,
                MaterialPropertyOverridesId = -1,
                Flags = 0
            };
            UIAtomContainer<UIPrimitiveRectData>.SetData(ref eraLabelDropshadowAtomId, ref data);
        }

        /// <summary>
        /// Uses a ref local, because LevelData is a struct and a copy would leave the ref write
        /// from SetData in the copy.
        /// </summary>
        private void SetupLevelsAtoms()
        {
            for (int i = 0; i < level; i++)
            {
                ref LevelData levelData = ref levelDatas[i];

                // Requested on each pass before Coordinates is read; each drawn level shares the
                // same texture, gradient and white color.
                levelIcon.RequestAsset();
                UIPrimitiveRectData data = new UIPrimitiveRectData
                {
                    Position = levelData.Rect,
                    Texcoords = levelIcon.Coordinates,
                    Color = Color.white,
                    TexTransform = AffineTransform2d.Identity,
                    TexSlicingSize = RectMargins.None,
                    TexSlicingUvs = RectMargins.None,
                    TransformId = UITransform.MatrixAtomId.Index,
                    GradientId = LevelGradient?.GetAtomId().Index ?? -1,
                    StrokeWidth = -1,
                    MaterialPropertyOverridesId = -1,
                    Flags = 0
                };
                UIAtomContainer<UIPrimitiveRectData>.SetData(ref levelData.IconAtomId, ref data);
            }
        }

        /// <summary>
        /// Same per-level rect as the icon, so each shadow exactly backs its icon; it is drawn
        /// first in Render.
        /// </summary>
        private void SetupLevelsDropshadowsAtoms()
        {
            for (int i = 0; i < level; i++)
            {
                ref LevelData levelData = ref levelDatas[i];

                UIPrimitiveRectData data = new UIPrimitiveRectData
                {
                    Position = levelData.Rect,
                    Texcoords = UITexture.White.Coordinates,
                    Color = Color.white,
                    TexTransform = AffineTransform2d.Identity,
                    TexSlicingSize = RectMargins.None,
                    TexSlicingUvs = RectMargins.None,
                    TransformId = UITransform.MatrixAtomId.Index,
                    GradientId = FakeDropshadows?.GetAtomId().Index ?? -1,
                    StrokeWidth = -1,
                    MaterialPropertyOverridesId = -1,
                    Flags = 0
                };
                UIAtomContainer<UIPrimitiveRectData>.SetData(ref levelData.DropshadowAtomId, ref data);
            }
        }
        #endregion

        /// <summary>
        /// Per-level slot holding two atom handles and the rect from ComputeLevelsRects; it lives
        /// in an array and is always accessed by ref.
        /// </summary>
        private struct LevelData
        {
            public UIAtomId IconAtomId;
            public UIAtomId DropshadowAtomId;

            public Rect Rect;
        }
    }
}
