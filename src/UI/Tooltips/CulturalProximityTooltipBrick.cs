/*
 * Draws a horizontal bar with one segment per cultural proximity definition in the database,
 * places a cursor on it at the target's value, and lists the territory effects of the target's
 * definition. PostLoad builds the segment array once: it reuses or clones segment items, sizes
 * each by its range width and orders them by RangeMin. Bind highlights the segment whose
 * definition name matches the target and fills the labels. OnTooltipShown then uses that same
 * segment to place the cursor. Bind, OnTooltipShown and Unbind all read allSegments, so they rely
 * on PostLoad having filled it, and PreUnload sets it back to null.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Renderers;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI.Tooltips
{
	using static Cyrotor.Mercury.UI.Utils;
   public class CulturalProximityTooltipBrick : TooltipBrick
   {
      public override void PostLoad()
      {
         base.PostLoad();

         // Collects the segment items already under segmentGroup, including any placed in the
         // prefab, so they are reused before any new one is cloned.
         List<CulturalProximityTooltipBrick_SegmentItem> tmpSegments = new List<CulturalProximityTooltipBrick_SegmentItem>();

         IDatabase<CulturalProximityDefinition> database = Cyrotor.Framework.Databases.GetDatabase<CulturalProximityDefinition>( isReadOnly: false );
         int segmentIndex = 0;

         this.segmentGroup.GetComponentsInChildren( tmpSegments );
         foreach( CulturalProximityDefinition definition in database )
         {
            // Once every existing item is in use, segmentSample is cloned under segmentGroup, so
            // the list grows by one for each extra definition.
            if( segmentIndex == tmpSegments.Count )
            {
               tmpSegments.Add( this.segmentGroup.InstantiateChild( this.segmentSample.transform ).GetComponent<CulturalProximityTooltipBrick_SegmentItem>() );
            }

            CulturalProximityTooltipBrick_SegmentItem segment = tmpSegments[segmentIndex++];
            segment.Bind( definition );
            // The layout weight is the range width times 100, truncated to an int; a range from
            // 0.25 to 0.5 gives a weight of 25.
            segment.UITransform.ResizeWeight = (int)((definition.RangeMax - definition.RangeMin) * 100);
         }

         int segmentCount = tmpSegments.Count;
         // Items beyond the number of definitions are hidden; they are left out of allSegments, so
         // PreUnload never unbinds them.
         for( int i = segmentIndex; i < segmentCount; ++i )
         {
            tmpSegments[i].UITransform.VisibleSelf = false;
         }

         // Array.Resize creates the array when it is still null, and keeps only the items that
         // were bound.
         Array.Resize( ref this.allSegments, segmentIndex );
         tmpSegments.CopyTo( 0, this.allSegments, 0, segmentIndex );

         // Sorting by RangeMin makes the sibling order, and so the left-to-right layout, follow
         // the ranges rather than the database order.
         Array.Sort( this.allSegments, ( lhs, rhs ) => lhs.RangeMin.CompareTo( rhs.RangeMin ) );
         for( int i = 0; i < segmentIndex; ++i )
         {
            this.allSegments[i].transform.SetSiblingIndex( i );
            // SetPosition only stores the first and last flags; they reach the style on the next
            // SetHighlighted call.
            this.allSegments[i].SetPosition( i == 0, i == segmentIndex - 1 );
         }
      }

      public override void PreUnload()
      {
         // A null array counts as zero segments here, unlike Unbind and FindSegment, which read
         // Length directly.
         int numberOfSegments = this.allSegments?.Length ?? 0;
         for( int i = 0; i < numberOfSegments; ++i )
         {
            this.allSegments[i].Unbind();
         }
         this.allSegments = null;

         base.PreUnload();
      }

      public override void Unbind()
      {
         base.Unbind();

         int numberOfSegments = this.allSegments.Length;
         for( int i = 0; i < numberOfSegments; ++i )
         {
            // SetHighlighted( false ) also reapplies the First and Last tags, so the end segments
            // keep their style.
            this.allSegments[i].SetHighlighted( false );
         }
      }

      public override void OnTooltipShown( string message, object target, object context )
      {
         base.OnTooltipShown( message, target, context );

         // No null check here: this assumes Bind returned true for the same target, so a provider
         // and a matching segment exist.
         ICulturalProximityProvider culturalProximityProvider = target as ICulturalProximityProvider;
         CulturalProximityTooltipBrick_SegmentItem segment = this.FindSegment( culturalProximityProvider.CulturalProximityDefinitionName );
         // Gives the value's fraction inside the segment's range; with a range of 0.25 to 0.5 and
         // a value of 0.375 it is 0.5. Values outside the range give fractions below 0 or above 1.
         float percentage = (float)((culturalProximityProvider.Value - segment.RangeMin) / (segment.RangeMax - segment.RangeMin));

         // Using the same fraction for the pivot puts the cursor's anchor at the point it marks.
         this.cursorGroup.Pivot = new UnityEngine.Vector2( percentage, 0f );
         this.cursorGroup.X = segment.UITransform.X + percentage * segment.UITransform.Width;

         float textWidth = this.cursorLabel.TextWidthWithMargins;
         // The label is centred on the cursor and then clamped inside the segment: with the cursor
         // at X 100 and a text width of 40 it starts at 80, unless that pushes it past the
         // segment's Left or past Right minus 40.
         float pivotedPositionX = this.cursorGroup.X - textWidth * 0.5f;
         pivotedPositionX = UnityEngine.Mathf.Clamp( pivotedPositionX, segment.UITransform.Left, segment.UITransform.Right - textWidth );

         this.cursorLabel.UITransform.X = pivotedPositionX;
      }

      protected override bool Bind( string message, object target, object context )
      {
         // The base result is ignored; this brick returns false when the provider, its definition
         // name, the definition or a matching segment is missing.
         base.Bind( message, target, context );

         ICulturalProximityProvider culturalProximityProvider = target as ICulturalProximityProvider;
         if( culturalProximityProvider == null )
         {
            return false;
         }

         StaticString cultureDefinitionName = culturalProximityProvider.CulturalProximityDefinitionName;
         if( StaticString.IsNullOrEmpty( cultureDefinitionName ) )
         {
            return false;
         }

         CulturalProximityDefinition definition = Cyrotor.Framework.Databases.GetDatabase<CulturalProximityDefinition>( false )?.GetValue( cultureDefinitionName );
         if( definition == null )
         {
            return false;
         }

         this.descriptionLabel.Text = DataUtils.GetDescription( cultureDefinitionName );

         CulturalProximityTooltipBrick_SegmentItem activeSegment = this.FindSegment( cultureDefinitionName );
         if( activeSegment == null )
         {
            return false;
         }

         // The highlight stays set until Unbind clears it on every segment.
         activeSegment.SetHighlighted( true );

         this.cursorLabel.Text = culturalProximityProvider.Value.Format( 0, true, false );

         this.warMoralEffectLabel.UITransform.VisibleSelf = false;

         bool effectOnTerritoryVisible = true;

         // When the array is null the lifted comparison is false, so a missing array counts as
         // having no effects.
         effectOnTerritoryVisible &= definition.TerritoryDescriptorReferences?.Length > 0;
         if( effectOnTerritoryVisible )
         {
            FormatUtils.TranslateDescriptorsFromCache( definition.TerritoryDescriptorReferences, ref this.stringBuilder );
            // If the translation comes out empty, the effects label and its header are hidden.
            effectOnTerritoryVisible &= this.stringBuilder.Length > 0;
            this.effectsOnTerritoryLabel.Text = this.stringBuilder.ToString();
            // Clearing the builder lets the next Bind reuse it without carrying over old text.
            this.stringBuilder.Clear();
         }

         this.effectsOnTerritoryLabel.UITransform.VisibleSelf = effectOnTerritoryVisible;
         this.effectsHeader.UITransform.VisibleSelf = effectOnTerritoryVisible;

         return true;
      }

      /// <summary>
      /// Linear search that returns the first segment with this definition name, or null when none
      /// matches.
      /// </summary>
      private CulturalProximityTooltipBrick_SegmentItem FindSegment( StaticString name )
      {
         int numberOfSegments = this.allSegments.Length;
         for( int i = 0; i < numberOfSegments; ++i )
         {
            if( this.allSegments[i].CulturalProximityDefinitionName == name )
            {
               return this.allSegments[i];
            }
         }
         return null;
      }

      [SerializeField]
      private UILabel descriptionLabel;
      [SerializeField]
      private CulturalProximityTooltipBrick_SegmentItem segmentSample;
      [SerializeField]
      private Cyrotor.UI.UITransform segmentGroup;
      /// <summary>
      /// Not serialized; PostLoad builds it with only the bound segments, sorted by RangeMin.
      /// </summary>
      private CulturalProximityTooltipBrick_SegmentItem[] allSegments;

      [SerializeField]
      private Cyrotor.UI.UITransform cursorGroup;
      [SerializeField]
      private UILabel cursorLabel;

      [SerializeField]
      private HorizontalTextSeparator effectsHeader;

      [SerializeField]
      private UILabel warMoralEffectLabel; // Hidden, no more value to display
      [SerializeField]
      private UILabel effectsOnTerritoryLabel;
      private StringBuilder stringBuilder = new StringBuilder();
   }

   /// <summary>
   /// One segment of the bar: holds its definition's name and range, shows the title, and paints a
   /// gradient.
   /// </summary>
   public class CulturalProximityTooltipBrick_SegmentItem : UIComponent
   {
      public Cyrotor.StaticString CulturalProximityDefinitionName
      {
         get;
         private set;
      }
      public float RangeMin
      {
         get;
         private set;
      }
      public float RangeMax
      {
         get;
         private set;
      }

      public void SetHighlighted( bool value )
      {
         // All tags are cleared and then rebuilt: Highlighted is added only on request, and First
         // or Last come from the flags that SetPosition stored.
         this.styleTagsListeners.ClearTags( false, false );
         if( value )
         {
            this.styleTagsListeners.AddTag( StyleAdditionalTagsIdentifiers.Highlighted, false, false );
         }
         if( this.isFirst )
         {
            this.styleTagsListeners.AddTag( StyleAdditionalTagsIdentifiers.First, false, false );
         }
         if( this.isLast )
         {
            this.styleTagsListeners.AddTag( StyleAdditionalTagsIdentifiers.Last, false, false );
         }

         this.styleTagsListeners.ApplyTags( true );
      }
      public void SetPosition( bool first, bool last )
      {
         this.isFirst = first;
         this.isLast = last;
      }

      public void Bind( CulturalProximityDefinition culturalProximityDefinition )
      {
         this.CulturalProximityDefinitionName = culturalProximityDefinition.Name;
         this.RangeMin = culturalProximityDefinition.RangeMin;
         this.RangeMax = culturalProximityDefinition.RangeMax;

         UIMapper uiMapper = DataUtils.GetUIMapper( culturalProximityDefinition.Name );
         this.title.Text = uiMapper?.Title ?? TextUtils.ErrorText( this.CulturalProximityDefinitionName.ToString() );

         UnityEngine.Color externalColor = UnityEngine.Color.black;
         // The left end takes the colour interpolated between the two global colours at RangeMin,
         // and the right end the colour at RangeMax, so segments whose ranges meet share a colour
         // at the join.
         Cyrotor.UI.Interpolators.ColorInterpolator.Interpolate( this.globalMinColor, this.globalMaxColor, culturalProximityDefinition.RangeMin, ref externalColor );

         UnityEngine.Color internalColor = UnityEngine.Color.white;
         Cyrotor.UI.Interpolators.ColorInterpolator.Interpolate( this.globalMinColor, this.globalMaxColor, culturalProximityDefinition.RangeMax, ref internalColor );

         UnityEngine.GradientColorKey[] gradientKeys = new UnityEngine.GradientColorKey[]
         {
            new UnityEngine.GradientColorKey { color = externalColor, time = 0.0f },
            new UnityEngine.GradientColorKey { color = internalColor, time = 1.0f },
         };
         // A gradient is created only when the gauge has none.
         if( this.gauge.Gradient == null )
         {
            this.gauge.Gradient = new Cyrotor.UI.UIGradient();
         }
         this.gauge.Gradient.ColorKeys = gradientKeys;
         // Invalidated after the keys change so that the new colours are used.
         this.gauge.Gradient.InvalidateBufferContent();

         this.UITransform.VisibleSelf = true;
      }
      public void Unbind()
      {
         this.UITransform.VisibleSelf = false;
         // Clearing the name stops FindSegment from matching this segment.
         this.CulturalProximityDefinitionName = StaticString.Empty;
      }

      protected override void Load()
      {
         base.Load();

         // The style listeners are reloaded on Load and unloaded before base.Unload.
         this.styleTagsListeners.Reload();
      }
      protected override void Unload()
      {
         this.styleTagsListeners.Unload();

         base.Unload();
      }

      [SerializeField]
      private Cyrotor.UI.Renderers.UILabel title;
      [SerializeField]
      private UIAbstractImage gauge;
      [SerializeField]
      private StyleAdditionalTagListeners styleTagsListeners;
      [UnityEngine.SerializeField]
      private UnityEngine.Color globalMinColor = new UnityEngine.Color( 1.0f, 0.458823562f, 0.458823562f, 1.0f );
      [UnityEngine.SerializeField]
      private UnityEngine.Color globalMaxColor = new UnityEngine.Color( 0.603921592f, 0.854901969f, 0.309803933f, 1.0f );

      private bool isFirst;
      private bool isLast;
   }
}
