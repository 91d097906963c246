/*
 * Shows credits that scroll by themselves. LoadCredits reads an XML TextAsset of departments,
 * titles, people, images and spaces, adds spacing, and stacks the result in bottomStack. Each
 * frame SpecificUpdate moves a container, returns rows that leave the screen to their pools and
 * onto topStack, and binds queued rows at the other edge. visibleContent lists the rows on screen
 * in order, and topOffset and bottomOffset mark where the next row goes at each end. Keys, the
 * mouse wheel and a 2D axis move the container both ways through the same path, and the window
 * hides once nothing is visible or queued.
 */
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Input;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using UnityEngine;
using System.Xml.Serialization;
using System;
using System.Xml;
using System.IO;
using Cyrotor.Framework.Interactions;

namespace Cyrotor.Mercury.UI
{
	public class CreditsScreen : UIWindow
	{
		#region CreditsContent types

		/// <summary>
		/// Common base that lets the XML arrays hold mixed entry kinds; TypeToCreditsContentType
		/// maps each subclass to a CreditsContentType.
		/// </summary>
		public class CreditsContent
		{
		}

		/// <summary>
		/// LoadCredits looks up ID in textureDefinitions to fill Texture; Height is also the row
		/// height used when testing whether the image fits.
		/// </summary>
		public class Image : CreditsContent
		{
			public string ID { get; set; }
			public float Width { get; set; }
			public float Height { get; set; }
			public UITexture Texture { get; set; }
		}

		[Serializable]
		public class Space : CreditsContent
		{
			/// <summary>
			/// The parameterless constructor lets XmlSerializer and Unity create instances; the
			/// sized one supplies the inspector defaults below.
			/// </summary>
			public Space()
			{
			}
			public Space(float size)
			{
				Size = size;
			}
			public float Size { get; set; }
		}

		public class People : CreditsContent
		{
			/// <summary>
			/// Name is the element's text content, as in &lt;People&gt;Some Name&lt;/People&gt;.
			/// </summary>
			[XmlText]
			public string Name { get; set; }
		}

		public class Title : CreditsContent
		{
			[XmlElement("Name")]
			public string Name { get; set; }

			/// <summary>
			/// Each XmlArrayItem admits one type into the array, and the element is named after
			/// that type, so a title holds &lt;People&gt;, &lt;Image&gt; and &lt;Space&gt;
			/// children.
			/// </summary>
			[XmlArrayItem(typeof(People))]
			[XmlArrayItem(typeof(Image))]
			[XmlArrayItem(typeof(Space))]
			public CreditsContent[] Content { get; set; }
		}

		public class Department : CreditsContent
		{
			[XmlElement("Name")]
			public string Name { get; set; }

			[XmlArrayItem(typeof(Title))]
			[XmlArrayItem(typeof(Image))]
			[XmlArrayItem(typeof(Space))]
			public CreditsContent[] Content { get; set; }
		}

		/// <summary>
		/// The root element must be &lt;Credits&gt;, and only Department, Image and Space entries
		/// are accepted at top level.
		/// </summary>
		[XmlRoot("Credits")]
		public class Credits
		{
			[XmlArrayItem(typeof(Department))]
			[XmlArrayItem(typeof(Image))]
			[XmlArrayItem(typeof(Space))]
			public CreditsContent[] Content { get; set; }
		}

		/// <summary>
		/// Pairs an Image ID with the texture that GetTextureFromID returns for it.
		/// </summary>
		[Serializable]
		public class TextureDefinition
		{
			public string ID;
			public UITexture Texture;
		}

		/// <summary>
		/// Unknown is what TypeToCreditsContentType logs and returns for a subclass it does not
		/// recognise.
		/// </summary>
		private enum CreditsContentType
		{
			Department,
			Title,
			People,
			Image,
			Space,
			Unknown,
		}

		#endregion

		#region Editor inputs

		[Header("Credits File")]
		[SerializeField]
		private TextAsset creditsFile;

		/// <summary>
		/// LoadCredits inserts these gaps between entries, and the same instance is reused for
		/// every gap of a kind.
		/// </summary>
		[Space]
		[Header("Spaces")]
		[SerializeField]
		private Space postDepartmentSpace = new Space(17.0f);
		[SerializeField]
		private Space postTitleSpace = new Space(26.0f);
		[SerializeField]
		private Space interPeopleSpace = new Space(10.0f);
		[SerializeField]
		private Space postPeopleSpace = new Space(53.0f);
		/// <summary>
		/// Distance the container moves on each blink key release; mouseScrollingSpeed scales wheel
		/// and axis input.
		/// </summary>
		[SerializeField]
		private float keyBlinkOffset = 100.0f;
		[SerializeField]
		private float mouseScrollingSpeed = 30.0f;

		[Space]
		[Header("Textures")]
		[SerializeField]
		private TextureDefinition[] textureDefinitions;
		
		[Space]
		[Header("UI Components")]
		[SerializeField]
		private UITransform fakeCreditsTable;

		[Space]
		[Header("Automatic scrolling")]
		[Range(0.0f, 100.0f)]
		[SerializeField]
		private float scrollingSpeed = 50.0f;

		/// <summary>
		/// Each pool uses its sample as a template, and the department, title and people sample
		/// heights are those rows' heights when testing fit.
		/// </summary>
		[Header("Credits Samples")]
		[SerializeField]
		private CreditsScreen_Department departmentSample;
		[SerializeField]
		private CreditsScreen_Title titleSample;
		[SerializeField]
		private CreditsScreen_People peopleSample;
		[SerializeField]
		private CreditsScreen_Space spaceSample;
		[SerializeField]
		private CreditsScreen_Image imageSample;

		[Space]
		[Header("Disaply Parameters")]
		[Header("Inputs")]
		[SerializeField]
		private UIControl inputControl;

		[Space]
		[Header("Pool Roots")]
		[SerializeField]
		private UITransform departmentPoolRoot;
		[SerializeField]
		private UITransform titlePoolRoot;
		[SerializeField]
		private UITransform peoplePoolRoot;
		[SerializeField]
		private UITransform imagePoolRoot;
		[SerializeField]
		private UITransform spacePoolRoot;

		/// <summary>
		/// The pause action toggles this; while it is true SpecificUpdate moves by zero but still
		/// releases and appends rows.
		/// </summary>
		[SerializeField]
		private bool isPaused;

		#endregion

		/// <summary>
		/// Rows on screen, first to last; unbinding at the top checks index 0 and unbinding at the
		/// bottom checks the last index.
		/// </summary>
		private List<VisibleContent> visibleContent = new List<VisibleContent>();
		/// <summary>
		/// Rows that left through the top, most recent on top, so scrolling back restores the
		/// nearest one first.
		/// </summary>
		private Stack<InvisibleContent> topStack = new Stack<InvisibleContent>();
		/// <summary>
		/// Rows still to come, with the next one to show on top, which is why LoadCredits fills it
		/// in reverse.
		/// </summary>
		private Stack<InvisibleContent> bottomStack = new Stack<InvisibleContent>();

		private Pool<CreditsScreen_Department> departmentPool;
		private Pool<CreditsScreen_Title> titlePool;
		private Pool<CreditsScreen_People> peoplePool;
		private Pool<CreditsScreen_Image> imagePool;
		private Pool<CreditsScreen_Space> spacePool;

		private InteractionID creditsScreenActionMap = InteractionID.Zero;
		private IActionMappingService actionMappingService;
		private ActionSubscriptionID pauseScrollingAction = ActionSubscriptionID.Zero;
		private ActionSubscriptionID blinkUpAction = ActionSubscriptionID.Zero;
		private ActionSubscriptionID blinkDownAction = ActionSubscriptionID.Zero;

		/// <summary>
		/// topOffset is the container-relative Y of the first visible row, and bottomOffset is
		/// where the next bottom row starts; each changes by a row's height as rows are added or
		/// released.
		/// </summary>
		[SerializeField]
		private float topOffset;
		[SerializeField]
		private float bottomOffset;

		/// <summary>
		/// The pools get their root and sample before the scroll handlers are attached, because
		/// those handlers bind rows from the pools.
		/// </summary>
		protected override void Load()
		{
			inputControl.LoadIfNecessary();
			base.Load();
			departmentPool.Load(departmentPoolRoot, departmentSample);
			titlePool.Load(titlePoolRoot, titleSample);
			peoplePool.Load(peoplePoolRoot, peopleSample);
			imagePool.Load(imagePoolRoot, imageSample);
			spacePool.Load(spacePoolRoot, spaceSample);

			inputControl.MouseScroll += InputControl_MouseScroll;
			inputControl.AxisUpdate2D += InputControl_AxisUpdate2D;
		}

		/// <summary>
		/// Input is detached first, and the row lists and stacks are emptied before the pools
		/// unload, so nothing still refers to pooled components.
		/// </summary>
		protected override void Unload()
		{
			inputControl.AxisUpdate2D -= InputControl_AxisUpdate2D;
			inputControl.MouseScroll -= InputControl_MouseScroll;

			visibleContent.Clear();
			topStack.Clear();
			bottomStack.Clear();

			departmentPool.Unload();
			titlePool.Unload();
			peoplePool.Unload();
			spacePool.Unload();
			imagePool.Unload();
			base.Unload();
		}

		/// <summary>
		/// The credits are parsed before base.PostLoad; the three action subscriptions wait for
		/// IActionMappingService to be bound, and each fires on release.
		/// </summary>
		protected override IEnumerator PostLoad()
		{
			LoadCredits();

			yield return base.PostLoad();
			yield return Services.DoWaitForBindService<IActionMappingService>((service) =>
			{
				this.actionMappingService = service;
			});
			pauseScrollingAction = actionMappingService.Subscribe(CreditsScreen_PauseScrolling, "Presentation.UI.PauseScrolling", ActionState.Released);
			blinkUpAction = actionMappingService.Subscribe(CreditsScreen_BlinkUp, "Presentation.UI.BlinkUp", ActionState.Released);
			blinkDownAction = actionMappingService.Subscribe(CreditsScreen_BlinkDown, "Presentation.UI.BlinkDown", ActionState.Released);
		}

		/// <summary>
		/// Each subscription is cancelled and reset to Zero, and the service reference is dropped
		/// before the base class runs.
		/// </summary>
		protected override void PreUnload()
		{
			pauseScrollingAction.Unsubscribe();
			pauseScrollingAction = ActionSubscriptionID.Zero;
			blinkUpAction.Unsubscribe();
			blinkUpAction = ActionSubscriptionID.Zero;
			blinkDownAction.Unsubscribe();
			blinkDownAction = ActionSubscriptionID.Zero;
			actionMappingService = null;
			base.PreUnload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);

			this.isPaused = false;

			// If rows were shown or scrolled away before, RewindCredits returns them all to
			// bottomStack so the credits restart from the first entry; the offsets can then be
			// zeroed because visibleContent is empty.
			if (topStack.Count > 0 || visibleContent.Count > 0)
			{
				RewindCredits();
			}
			
			bottomOffset = 0.0f;
			topOffset = 0.0f;

			// The container's starting position for each showing; rows are placed relative to it.
			fakeCreditsTable.UITransform.Position2D = new Vector2(0.0f, 1080.0f);

			// Creates pool items in advance, with more for the frequent people, space and image
			// rows.
			departmentPool.ReserveItems(2);
			titlePool.ReserveItems(2);
			peoplePool.ReserveItems(6);
			spacePool.ReserveItems(6);
			imagePool.ReserveItems(6);
		}

		protected override void OnEndShow(bool instant)
		{
			base.OnEndShow(instant);
			// The screen stays in this set only while fully shown; OnBeginHide removes it.
			UIRenderPipelineAsset.ScreensThatHideBackground.Add(this);
		}

		protected override void OnBeginHide(bool instant)
		{
			UIRenderPipelineAsset.ScreensThatHideBackground.Remove(this);
			base.OnBeginHide(instant);
		}

		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();

			if(!IsScrollingOver())
			{
				float offset = isPaused ? 0.0f : scrollingSpeed * Time.deltaTime;
				fakeCreditsTable.UITransform.SetGlobalPosition(fakeCreditsTable.UITransform.Position + Vector3.down * offset);

				// Rows are released before new ones are appended, so a component freed this frame
				// can serve a row bound in the same frame.
				UnbindOutOfScreenAtEntryPoint(EntryPoint.Top);
				AppendContentAtEntryPoint(EntryPoint.Bottom);
			}
			else
			{
				// Scrolling is over once nothing is visible and bottomStack is empty; rows in
				// topStack do not keep the window open.
				WindowsUtils.HideWindow<CreditsScreen>();
			}
		}

		/// <summary>
		/// Tests each subclass in turn; anything else is logged and mapped to Unknown.
		/// </summary>
		private CreditsContentType TypeToCreditsContentType(CreditsContent creditsContent)
		{
			if (creditsContent is Space)
			{
				return CreditsContentType.Space;
			}
			if(creditsContent is People)
			{
				return CreditsContentType.People;
			}
			if(creditsContent is Title)
			{
				return CreditsContentType.Title;
			}
			if(creditsContent is Department)
			{
				return CreditsContentType.Department;
			}
			if(creditsContent is Image)
			{
				return CreditsContentType.Image;
			}

			Diagnostics.LogError($"Could not find credits content type for: {creditsContent}");
			return CreditsContentType.Unknown;
		}

		/// <summary>
		/// Restores display order in bottomStack. Example: topStack holds D then a 17 space, and
		/// visible rows are T, a 26 space, A. The visible loop pushes A, the 26 space and T, then
		/// popping topStack pushes the 17 space and D, so D is on top again.
		/// </summary>
		private void RewindCredits()
		{
			for(int i = visibleContent.Count; i > 0; i--)
			{
				var index = i - 1;
				VisibleContent visibleContent = this.visibleContent[index];
				ReleaseContent(visibleContent.UIComponent, visibleContent.CreditsContent, visibleContent.CreditsContentType);
				bottomStack.Push(new InvisibleContent(visibleContent.CreditsContent, visibleContent.CreditsContentType));
			}
			visibleContent.Clear();

			for(int i = topStack.Count; i > 0; i--)
			{
				var invisibleContent = topStack.Pop();
				bottomStack.Push(new InvisibleContent(invisibleContent.CreditsContent, invisibleContent.CreditsContentType));
			}
		}

		/// <summary>
		/// Reads the TextAsset bytes through an XmlReader; any exception, such as malformed XML, is
		/// logged and gives false with credits null, so nothing is queued and the window hides on
		/// its next update.
		/// </summary>
		private bool TryToDeserializeCreditsFile(out Credits credits)
		{
			try
			{
				var serializer = new XmlSerializer(typeof(Credits));
				var readerSettings = new XmlReaderSettings { Async = true };
				using (var stream = new MemoryStream(creditsFile.bytes))
				{
					using (var reader = XmlReader.Create(stream, readerSettings))
					{
						credits = (Credits)serializer.Deserialize(reader);
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				Diagnostics.LogError($"Failed to deserialize Credits File:  { ex }");
				credits = null;
				return false;
			}
		}

		/// <summary>
		/// Walks every level backwards so the first entry ends on top of bottomStack. Example: one
		/// department D with title T and people A and B pushes B, interPeopleSpace, A,
		/// postTitleSpace, T, postDepartmentSpace and D, which pop as D, 17, T, 26, A, 10, B.
		/// </summary>
		private void LoadCredits()
		{
			Credits credits;
			if (!TryToDeserializeCreditsFile(out credits))
			{
				return;
			}

			int departmentCount = credits.Content.Length;
			for (int i = departmentCount - 1; i >= 0; i--)
			{
				CreditsContent content = credits.Content[i];
				if(content is Image image0)
				{
					image0.Texture = GetTextureFromID(image0.ID);
				}
				if (content is Department department)
				{
					for(int iContents = department.Content.Length - 1; iContents >= 0; iContents--)
					{
						CreditsContent content1 = department.Content[iContents];
						if (content1 is Image image1)
						{
							image1.Texture = GetTextureFromID(image1.ID);
						}

						if (content1 is Title title)
						{
							// Titles in the last top-level entry get no postPeopleSpace, so
							// nothing follows the final people.
							if(i != departmentCount - 1)
							{
								bottomStack.Push(new InvisibleContent(postPeopleSpace, CreditsContentType.Space));
							}

							for(int iPeople = title.Content.Length - 1; iPeople >= 0; iPeople--)
							{
								CreditsContent people = title.Content[iPeople];
								if (people is Image image2)
								{
									image2.Texture = GetTextureFromID(image2.ID);
								}

								bottomStack.Push(new InvisibleContent(people, TypeToCreditsContentType(people)));
								// The space pushed after person iPeople is shown before that
								// person, so skipping index 0 keeps a space from coming before the
								// first person.
								if(iPeople != 0)
								{
									bottomStack.Push(new InvisibleContent(interPeopleSpace, CreditsContentType.Space));
								}
							}
						}

						// This is pushed for every department entry, images and spaces included,
						// so each is followed by postTitleSpace.
						bottomStack.Push(new InvisibleContent(postTitleSpace, CreditsContentType.Space));
						bottomStack.Push(new InvisibleContent(content1, TypeToCreditsContentType(content1)));
					}
				}

				// Every top-level entry, not only departments, is likewise followed by
				// postDepartmentSpace.
				bottomStack.Push(new InvisibleContent(postDepartmentSpace, CreditsContentType.Space));
				bottomStack.Push(new InvisibleContent(content, TypeToCreditsContentType(content)));
			}
		}

		/// <summary>
		/// Linear search that returns the first definition whose ID matches; an unmatched ID gives
		/// UITexture.None.
		/// </summary>
		private UITexture GetTextureFromID(string id)
		{
			int lengthOfTextureDefinitions = textureDefinitions.Length;
			for (int iTexturedDefinition = 0; iTexturedDefinition < lengthOfTextureDefinitions; iTexturedDefinition++)
			{
				if (textureDefinitions[iTexturedDefinition].ID == id)
				{
					return textureDefinitions[iTexturedDefinition].Texture;
				}
			}
			return UITexture.None;
		}

		private bool IsScrollingOver()
		{
			return visibleContent.Count == 0 && bottomStack.Count == 0;
		}

		/// <summary>
		/// Compares the row's global Y with the window's own height: a row of height 40 counts as
		/// inside from just above y -40 up to and including the window height.
		/// </summary>
		private bool IsInsideScreen(UITransform uiTransform)
		{
			return uiTransform.GlobalPosition.y > -uiTransform.Height && uiTransform.GlobalPosition.y <= UITransform.Height;
		}

		private ref Stack<InvisibleContent> GetStackOfEntryPoint(EntryPoint entryPoint)
		{
			return ref entryPoint == EntryPoint.Top ? ref topStack : ref bottomStack;
		}

		/// <summary>
		/// Returned by ref, so writes through the result change topOffset or bottomOffset directly.
		/// </summary>
		private ref float GetOffsetOfEntryPoint(EntryPoint entryPoint)
		{
			return ref entryPoint == EntryPoint.Top ? ref topOffset : ref bottomOffset;
		}

		/// <summary>
		/// Releases rows from the given end while they are off screen and stops at the first one
		/// still inside. Each released row goes onto that end's stack and moves the offset past it.
		/// Example: a first row at Y 0 with height 40 leaves the top, and topOffset becomes 40, the
		/// next row's Y.
		/// </summary>
		private void UnbindOutOfScreenAtEntryPoint(EntryPoint entryPoint)
		{
			int visibleContentCount = visibleContent.Count;
			ref Stack<InvisibleContent> stack = ref GetStackOfEntryPoint(entryPoint);
			ref float offset = ref GetOffsetOfEntryPoint(entryPoint);

			int directionMultiplier = entryPoint == EntryPoint.Top ? 1 : -1;
			while (visibleContentCount > 0)
			{
				int index = entryPoint == EntryPoint.Top ? 0 : visibleContentCount - 1;
				VisibleContent visibleContent = this.visibleContent[index];
				if (IsInsideScreen(visibleContent.UIComponent.UITransform))
				{
					return;
				}

				this.visibleContent.RemoveAt(index);

				ReleaseContent(visibleContent.UIComponent, visibleContent.CreditsContent, visibleContent.CreditsContentType);
				visibleContentCount--;
				offset += directionMultiplier * visibleContent.UIComponent.UITransform.Height;
				stack.Push(new InvisibleContent(visibleContent.CreditsContent, visibleContent.CreditsContentType));
			}
		}

		/// <summary>
		/// Returns the component to the pool for its recorded type, and the cast relies on the type
		/// stored when the row was appended.
		/// </summary>
		private void ReleaseContent(UIComponent uiComponent, CreditsContent creditsContent, CreditsContentType creditsContentType)
		{
			switch(creditsContentType)
			{
				case CreditsContentType.Department:
					departmentPool.ReleaseItem((CreditsScreen_Department)uiComponent);
					break;
				case CreditsContentType.Title:
					titlePool.ReleaseItem((CreditsScreen_Title)uiComponent);
					break;
				case CreditsContentType.People:
					peoplePool.ReleaseItem((CreditsScreen_People)uiComponent);
					break;
				case CreditsContentType.Image:
					imagePool.ReleaseItem((CreditsScreen_Image)uiComponent);
					break;
				case CreditsContentType.Space:
					spacePool.ReleaseItem((CreditsScreen_Space)uiComponent);
					break;
				default:
					Diagnostics.LogError($"Could not dispatch to  release credits content: { creditsContent }");
					break;
			}
		}

		/// <summary>
		/// Items are only peeked until an append succeeds, so a row that does not fit stays on top
		/// for a later frame.
		/// </summary>
		private void AppendContentAtEntryPoint(EntryPoint entryPoint)
		{
			ref Stack<InvisibleContent> stack = ref GetStackOfEntryPoint(entryPoint);
			int creditsLayoutElementCount = stack.Count;
			while(creditsLayoutElementCount > 0)
			{
				var creditsLayout = stack.Peek();
				if(!TryToAppend(creditsLayout.CreditsContent, entryPoint, creditsLayout.CreditsContentType))
				{
					return;
				}
				stack.Pop();
				creditsLayoutElementCount--;
			}
		}

		/// <summary>
		/// Chooses the pool and the fit height for each kind: the sample height for departments,
		/// titles and people, Image.Height for images and Space.Size for spaces; Unknown logs and
		/// returns false.
		/// </summary>
		private bool TryToAppend(CreditsContent creditsContent, EntryPoint entryPoint, CreditsContentType creditsContentType)
		{
			bool appendSucceeded = false;
			switch (creditsContentType)
			{
				case CreditsContentType.Department:
					appendSucceeded = TryToAppendCreditsContent((Department)creditsContent, entryPoint, ref departmentPool, departmentSample.UITransform.Height, creditsContentType);
					break;
				case CreditsContentType.Title:
					appendSucceeded = TryToAppendCreditsContent((Title)creditsContent, entryPoint, ref titlePool, titleSample.UITransform.Height, creditsContentType);
					break;
				case CreditsContentType.People:
					appendSucceeded = TryToAppendCreditsContent((People)creditsContent, entryPoint, ref peoplePool, peopleSample.UITransform.Height, creditsContentType);
					break;
				case CreditsContentType.Image:
					Image image = (Image)creditsContent;
					appendSucceeded = TryToAppendCreditsContent(image, entryPoint, ref imagePool, image.Height, creditsContentType);
					break;
				case CreditsContentType.Space:
					Space space = (Space)creditsContent;
					appendSucceeded = TryToAppendCreditsContent(space, entryPoint, ref spacePool, space.Size, creditsContentType);
					break;
				default:
					Diagnostics.LogError($"Could not dispatch to append credits content: { creditsContent }");
					break;
			}
			return appendSucceeded;
		}

		/// <summary>
		/// Returns false without touching the pool when the row would be off screen, or when the
		/// pool yields no item (Unity null check); otherwise binds the row under the container and
		/// records it. The pool is passed by ref, so the method works on the field itself.
		/// </summary>
		private bool TryToAppendCreditsContent<CreditsContentUIComponentT, TCreditsContent>(TCreditsContent creditsContent, EntryPoint entryPoint,
																							ref Pool<CreditsContentUIComponentT> pool, float height, CreditsContentType creditsContentType)
																							where CreditsContentUIComponentT : CreditsScreen_CreditsContentUIComponent<TCreditsContent>
																							where TCreditsContent : CreditsContent
		{
			if (!IsNextPositionInsideScreen(height, entryPoint))
			{
				return false;
			}

			CreditsContentUIComponentT creditsContentUIComponent = pool.GetOrCreateItem(false);
			if(creditsContentUIComponent)
			{
				creditsContentUIComponent.Bind(fakeCreditsTable.transform, creditsContent);
				AppendAtEntryPoint(creditsContentUIComponent, entryPoint, creditsContent, creditsContentType);
			}
			return creditsContentUIComponent != null;
		}

		/// <summary>
		/// At the top, the row height plus topOffset plus the container Y must exceed zero; at the
		/// bottom, the container Y plus bottomOffset must stay below the window height, so a row is
		/// accepted while its start is within the window.
		/// </summary>
		private bool IsNextPositionInsideScreen(float elementHeight, EntryPoint entryPoint)
		{
			if (entryPoint == EntryPoint.Top)
			{
				return (fakeCreditsTable.UITransform.Y + elementHeight + topOffset > 0.0f);
			}
			return (fakeCreditsTable.UITransform.Y + bottomOffset < UITransform.Height);
		}

		/// <summary>
		/// The height is read after Bind, so a space row uses its Size. Example: with bottomOffset
		/// at 57, a 26 space is placed at 57 and bottomOffset becomes 83; at the top, a 40 row goes
		/// to topOffset minus 40.
		/// </summary>
		private void AppendAtEntryPoint(UIComponent uiComponent, EntryPoint entryPoint, CreditsContent creditsContent, CreditsContentType creditsContentType)
		{
			UITransform uiTransform = uiComponent.UITransform;
			if (entryPoint == EntryPoint.Top)
			{
				float height = uiComponent.UITransform.Height;
				uiTransform.Y = topOffset - height;
				topOffset -= height;
				visibleContent.Insert(0, new VisibleContent(uiComponent, creditsContent, creditsContentType));
			}
			else
			{
				uiTransform.Y = bottomOffset;
				bottomOffset += uiTransform.Height;
				visibleContent.Add(new VisibleContent(uiComponent, creditsContent, creditsContentType));
			}
		}

		/// <summary>
		/// Positive movement releases rows at the bottom and restores them from topStack at the
		/// top; negative movement works like automatic scrolling.
		/// </summary>
		private void MoveFakeCreditsTable(float movemement)
		{
			fakeCreditsTable.UITransform.Y += movemement;
			if (movemement > 0.0f)
			{
				UnbindOutOfScreenAtEntryPoint(EntryPoint.Bottom);
				AppendContentAtEntryPoint(EntryPoint.Top);
			}
			else
			{
				UnbindOutOfScreenAtEntryPoint(EntryPoint.Top);
				AppendContentAtEntryPoint(EntryPoint.Bottom);
			}
		}

		#region Keys

		private void CreditsScreen_BlinkUp(ActionDefinition actionDefinition, ActionState actionState)
		{
			MoveFakeCreditsTable(keyBlinkOffset);
		}

		private void CreditsScreen_BlinkDown(ActionDefinition actionDefinition, ActionState actionState)
		{
			MoveFakeCreditsTable(-keyBlinkOffset);
		}

		/// <summary>
		/// Each release flips the pause state, which SpecificUpdate reads every frame.
		/// </summary>
		private void CreditsScreen_PauseScrolling(ActionDefinition actionDefinition, ActionState actionState)
		{
			isPaused = !isPaused;
		}

		#endregion

		#region Input Control

		private void InputControl_MouseScroll(IUIControl control, float scrollAmount)
		{
			MoveFakeCreditsTable(scrollAmount * mouseScrollingSpeed);
		}

		/// <summary>
		/// Uses only the vertical axis, scaled by mouseScrollingSpeed like the wheel.
		/// </summary>
		private void InputControl_AxisUpdate2D(IUIControl control, Vector2 scrollAmount)
		{	
			MoveFakeCreditsTable(scrollAmount.y * mouseScrollingSpeed);
		}

		#endregion

		/// <summary>
		/// A bound row: its pooled component plus the content and type needed to release and
		/// requeue it.
		/// </summary>
		private struct VisibleContent
		{
			public CreditsContentType CreditsContentType;
			public CreditsContent CreditsContent;
			public UIComponent UIComponent;

			public VisibleContent(UIComponent uiComponent, CreditsContent creditsContent, CreditsContentType creditsContentType)
			{
				UIComponent = uiComponent;
				CreditsContent = creditsContent;
				CreditsContentType = creditsContentType;
			}
		}

		/// <summary>
		/// A queued row with no component yet; CreditsContentType selects the pool when it is
		/// bound.
		/// </summary>
		private struct InvisibleContent
		{ 
			public CreditsContentType CreditsContentType;
			public CreditsContent CreditsContent;

			public InvisibleContent(CreditsContent creditsContent, CreditsContentType creditsContentType)
			{
				CreditsContent = creditsContent;
				CreditsContentType = creditsContentType;
			}
		}

		/// <summary>
		/// Selects which end of visibleContent, and which stack and offset, an operation uses.
		/// </summary>
		private enum EntryPoint
		{
			Top,
			Bottom,
		}

	}
}
