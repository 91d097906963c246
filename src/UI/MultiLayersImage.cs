/*
 * Draws up to four layers over the widget's whole local rect, each with its own texture, material,
 * colour and optional gradient. The layers live in a fixed serialized array, and `layersCount`
 * chooses how many of them are active. `Render` issues one `drawer.Rect` call per active layer.
 * `LoadStyles` registers style mutators for the count and for each index's texture, colour and
 * gradient. Those mutators go through private getters and setters that fall back to empty values,
 * or drop the write, for indices at or beyond `layersCount`.
 */
using System;
using Cyrotor;
using Cyrotor.UI;
using Cyrotor.UI.Mutators;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles.Scene;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	[ExecuteInEditMode]
	public class MultiLayersImage : UIWidget
	{
		/// <summary>
		/// Sizes the serialized layer array, the style identifier table and the per-layer mutator
		/// loop, and matches the Range(1, 4) on layersCount.
		/// </summary>
		public const int MaxLayerCount = 4;

		[Serializable]
		public struct Layer
		{
			public UITexture Texture
			{
				get
				{
					return texture;
				}
				set
				{
					texture = value;
				}
			}

			public UIMaterialId Material
			{
				get
				{
					return material;
				}
				set
				{
					material = value;
				}
			}

			public Color Color
			{
				get
				{
					return color;
				}
				set
				{
					color = value;
				}
			}

			/// <summary>
			/// The setter invalidates the incoming gradient's buffer before storing it in the
			/// reference; a null value is stored without that step.
			/// </summary>
			public UIGradient Gradient
			{
				get
				{
					return gradient.GetValue();
				}
				set
				{
					if (value != null)
					{
						value.InvalidateBufferContent();
					}
					gradient.SetValue(value);
				}
			}

			[SerializeField]
			private UITexture texture;
			[SerializeField]
			[UIMaterialId(UIPrimitiveType.Rect)]
			private UIMaterialId material;
			[SerializeField]
			private Color color;
			[SerializeField]
			private UIGradient.Reference gradient;
			/// <summary>
			/// Not serialized and written only through SetOwnerObjectForDebug, which Load calls for
			/// the active layers.
			/// </summary>
			[NonSerialized]
			private UnityEngine.Object ownerObject;

			public void SetOwnerObjectForDebug(UnityEngine.Object ownerObject)
			{
				this.ownerObject = ownerObject;
			}
		}

		[SerializeField]
		private Layer[] layers = new Layer[MaxLayerCount];
		[SerializeField]
		[Range(1, 4)]
		private int layersCount = 1;

		public int LayersCount
		{
			get
			{
				return layersCount;
			}
			set
			{
				// Only the upper bound is clamped, so 7 becomes 4, while 0 or a negative value
				// passes through unchanged. With such a value Render draws nothing and every
				// per-layer getter returns its fallback.
				layersCount = Mathf.Min(value, MaxLayerCount);
			}
		}

		/// <summary>
		/// The active layers are drawn back to front over the whole rect, each with its texture,
		/// material, colour and gradient.
		/// </summary>
		protected override void Render(UIPrimitiveDrawer drawer)
		{
			UIAtomId matrixId = UITransform.MatrixAtomId;
			Rect rect = UITransform.LocalRect;
			AffineTransform2d texTransform = AffineTransform2d.Identity;
			// Bounding by the array length as well keeps a null or short serialized array from
			// being indexed past its end; for example, layersCount 3 with a 2-element array draws
			// two layers.
			int count = Mathf.Min(layersCount, layers?.Length ?? 0);
			for (int i = 0; i < count; ++i)
			{
				// Copied to a local because drawer.Rect takes the colour by ref.
				Color color = layers[i].Color;
				drawer.Rect(ref matrixId, ref rect, layers[i].Material.Id, layers[i].Texture, ref texTransform, ref color, layers[i].Gradient);
			}
		}

		protected override void Load()
		{
			base.Load();
			for (int i = 0; i < layersCount; ++i)
			{
				layers[i].SetOwnerObjectForDebug(this);
			}
		}

		protected override void OnValidate()
		{
			base.OnValidate();

			if (!Loaded)
			{
				return;
			}

			if (layers != null)
			{
				// Every array element is invalidated, including layers beyond layersCount.
				for (int i = 0; i < layers.Length; ++i)
				{
					var layer = layers[i];
					if (layer.Gradient != null)
					{
						layer.Gradient.InvalidateBufferContent();
					}
				}
			}
		}

		[MutatorsProvider]
		private static void LoadStyles(MutatorsReceiver receiver)
		{
			// LayersIdentifiers stays null until this runs, so it must come before the indexing
			// below.
			StyleItemIdentifiers.InitializeIfNecessary();

			receiver.Add(new MutatorSet<MultiLayersImage, int>(StyleItemIdentifiers.LayersCount,
				t => t.layersCount,
				(t, x) =>
				{
					t.LayersCount = x;
				}));

			for (int i = 0; i < MaxLayerCount; ++i)
			{
				// The lambdas capture this per-iteration copy rather than the shared loop
				// variable, so each mutator keeps its own layer index.
				var elementId = i;
				receiver.Add(new MutatorSet<MultiLayersImage, UITexture>(StyleItemIdentifiers.LayersIdentifiers[i].Texture,
					t => t.GetTexture(elementId),
					(t, x) =>
					{
						t.SetTexture(elementId, x);
					}));

				receiver.Add(new MutatorSet<MultiLayersImage, Color>(StyleItemIdentifiers.LayersIdentifiers[i].Color,
					t => t.GetColor(elementId),
					(t, x) =>
					{
						t.SetColor(elementId, x);
					}));

				receiver.Add(new MutatorSet<MultiLayersImage, UIGradient>(StyleItemIdentifiers.LayersIdentifiers[i].Gradient,
					t => t.GetGradient(elementId),
					(t, x) =>
					{
						t.SetGradient(elementId, x);
					}));
			}
		}

		/// <summary>
		/// Reads for an inactive index return UITexture.None, Color.clear or null, and the matching
		/// setters ignore writes to inactive indices.
		/// </summary>
		private UITexture GetTexture(int layerIndex)
		{
			if (layersCount <= layerIndex)
			{
				return UITexture.None;
			}

			return layers[layerIndex].Texture;
		}

		private void SetTexture(int layerIndex, UITexture texture)
		{
			if (layersCount > layerIndex)
			{
				layers[layerIndex].Texture = texture;
			}
		}

		private Color GetColor(int layerIndex)
		{
			if (layersCount <= layerIndex)
			{
				return Color.clear;
			}

			return layers[layerIndex].Color;
		}

		private void SetColor(int layerIndex, Color color)
		{
			if (layersCount > layerIndex)
			{
				layers[layerIndex].Color = color;
			}
		}

		private UIGradient GetGradient(int layerIndex)
		{
			if (layersCount <= layerIndex)
			{
				return null;
			}

			return layers[layerIndex].Gradient;
		}

		private void SetGradient(int layerIndex, UIGradient gradient)
		{
			if (layersCount > layerIndex)
			{
				layers[layerIndex].Gradient = gradient;
			}
		}

		private static class StyleItemIdentifiers
		{
			/// <summary>
			/// Holds the style item names for one layer index, such as "Texture 2", "Color 2" and
			/// "Gradient 2".
			/// </summary>
			public struct LayerIdentifiers
			{
				public readonly StaticString Texture;
				public readonly StaticString Color;
				public readonly StaticString Gradient;

				public LayerIdentifiers(int index)
				{
					Texture = new StaticString($"Texture {index}");
					Color = new StaticString($"Color {index}");
					Gradient = new StaticString($"Gradient {index}");
				}
			}

			public static readonly StaticString LayersCount = new StaticString("Layers Count");
			/// <summary>
			/// Built lazily by InitializeIfNecessary, and rebuilt only while it is still null.
			/// </summary>
			public static LayerIdentifiers[] LayersIdentifiers = null;

			public static void InitializeIfNecessary()
			{
				if (LayersIdentifiers != null)
				{
					return;
				}

				LayersIdentifiers = new LayerIdentifiers[MaxLayerCount];
				for (int i = 0; i < MaxLayerCount; ++i)
				{
					LayersIdentifiers[i] = new LayerIdentifiers(i);
				}
			}
		}
	}
}
