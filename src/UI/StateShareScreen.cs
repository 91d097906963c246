/*
 * Window that lists published state share events and completed treaty events, shows the fame
 * score, and publishes a packed header of the current game when shown. Items come from two pools
 * loaded in Load and released in Unload. OnBeginShow fills the pools from the state share
 * snapshot, and ClearList returns each item to the pool matching its PublisherEvent flag on
 * PreUnload and OnEndHide. Showing waits until the snapshot has been refreshed since start. Tabs
 * behave as exclusive toggles, and the first tab is selected after loading.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Session;
using Cyrotor.Framework.StateShare;
using Cyrotor.IO;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.StateShare;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class StateShareScreen : UIWindow
	{
		/// <summary>
		/// Pairs a tab with the toggle that reveals it. StateShareTabToggle_Switch matches entries
		/// by toggle.
		/// </summary>
		[Serializable]
		public struct StateShareToggle
		{
			public UITransform Tab;

			public UIToggle Toggle;
		}

		[SerializeField]
		private UITransform stateSharePublishedEventsTable;

		[SerializeField]
		private UITransform stateShareCompletedEventsTable;

		[SerializeField]
		private PrefabReference stateShareInfoItemPrefab;

		[SerializeField]
		private UILabel stateShareFameScore;

		[Header("Tabs")]
		[SerializeField]
		private List<StateShareToggle> stateShareTabs;

		private Pool<StateShareInfoItem> publishedItemsPool;

		private Pool<StateShareInfoItem> completedItemsPool;

		/// <summary>
		/// Holds every item currently bound from either pool, so that ClearList can unbind and
		/// release all of them.
		/// </summary>
		private List<StateShareInfoItem> stateShareInfoItemsList = new List<StateShareInfoItem>();

		protected override void Load()
		{
			base.Load();
			publishedItemsPool.Load(stateSharePublishedEventsTable, stateShareInfoItemPrefab);
			completedItemsPool.Load(stateShareCompletedEventsTable, stateShareInfoItemPrefab);
		}

		protected override void Unload()
		{
			publishedItemsPool.Unload();
			completedItemsPool.Unload();
			base.Unload();
		}

		protected override IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			// Each toggle is subscribed, and the first is forced on so the first tab starts
			// visible and the others start hidden.
			for (int i = stateShareTabs.Count, j = 0; j < i; j++)
			{
				stateShareTabs[j].Toggle.Switch += StateShareTabToggle_Switch;
				if (j == 0)
				{
					StateShareTabToggle_Switch(stateShareTabs[j].Toggle, state: true);
				}
			}
		}

		protected override void PreUnload()
		{
			base.PreUnload();
			ClearList();
		}

		protected override bool IsReadyForShowing()
		{
			// The window is held back until the snapshot has been refreshed since start, so
			// OnBeginShow reads current data.
			return base.IsReadyForShowing() && Snapshots.StateShareSnapshot.HasBeenRefreshedSinceStarted;
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			StateShareSnapshot.Data data = Snapshots.StateShareSnapshot.PresentationData;
			ListOfStruct<StateShareInfo> publisherEvents = data.PublisherEvents;
			// Every publisher event becomes an item in the published table, flagged as a publisher
			// event.
			for (int i = publisherEvents.Length, j = 0; j < i; j++)
			{
				StateShareInfoItem publishedItem = publishedItemsPool.GetOrCreateItem(false);
				bool publisherEvent = true;
				ref StateShareInfo stateShareInfo = ref publisherEvents.Data[j];
				publishedItem.Bind(ref stateShareInfo, publisherEvent);
				stateShareInfoItemsList.Add(publishedItem);
			}
			publisherEvents = data.SubscriberEvents;
			for (int k = publisherEvents.Length, l = 0; l < k; l++)
			{
				ref StateShareInfo subscriberInfo = ref publisherEvents.Data[l];
				// A subscriber event is listed only if it is a completed treaty. An incomplete
				// treaty, or an event of any other category, is skipped.
				if (subscriberInfo.Category != SharedStateEventDefinition.Category.Treaty || !subscriberInfo.Complete)
				{
					continue;
				}
				StateShareInfoItem completedItem = completedItemsPool.GetOrCreateItem(false);
				bool publisherEvent = false;
				completedItem.Bind(ref subscriberInfo, publisherEvent);
				stateShareInfoItemsList.Add(completedItem);
			}
			// ShareGameState runs after the items are bound, so the list and fame are shown even
			// when nothing can be published.
			stateShareFameScore.Text = data.Fame.ToString();
			ShareGameState(data);
			Dirtyfy();
		}

		/// <summary>
		/// Packs the header of the game's shared state (the player, the fame, the world seed, the game options and one
		/// entry per session slot) and hands the buffer to the state share transaction service.
		/// </summary>
		private void ShareGameState(StateShareSnapshot.Data data)
		{
			// Without the transaction service, no header is built or published.
			IStateShareTransactionService transactionService = Services.GetService<IStateShareTransactionService>();
			if (transactionService == null)
			{
				return;
			}
			StateShareHeader header = new StateShareHeader
			{
				UserName = Cyrotor.Framework.Application.UserName,
				Fame = data.Fame
			};
			IGameOptionsService gameOptionsService = Services.GetService<IGameOptionsService>();
			// If the seed option is missing or not an integer, TryParse leaves WorldSeed at 0.
			int.TryParse(gameOptionsService.GetOption(GameOptionsManager.SeedOptionName)?.CurrentValue, out header.WorldSeed);
			foreach (GameOption gameOption in gameOptionsService.AllGameOptions)
			{
				if (!gameOption.IsNull)
				{
					// Each non-null option is stored under its definition key, with its current
					// state index cast to a byte.
					header.GameOptionSummary.Add(gameOption.OptionDefinition.Key, (byte)gameOption.CurrentStateIndex);
				}
			}
			// With no session service, or a session of another type, slotCount is 0 and an empty
			// slot array is packed.
			Session.Session session = Services.GetService<ISessionService>()?.Session as Session.Session;
			int slotCount = session?.Slots.Count ?? 0;
			header.Slots = new StateShareHeader.SlotInfo[slotCount];
			for (int index = 0; index < slotCount; index++)
			{
				Session.SessionSlot slot = session.Slots[index];
				ref StateShareHeader.SlotInfo slotInfo = ref header.Slots[index];
				// A name with no matching definition maps to 0 for faction and difficulty, and to
				// 0xFF for the empire symbol.
				slotInfo.FactionId = GetDefinitionKey<FactionDefinition>(slot.FactionName, 0);
				slotInfo.GameDifficultyId = GetDefinitionKey<GameDifficultyDefinition>(slot.GameDifficulty, 0);
				slotInfo.ColorId = slot.ColorIndex;
				slotInfo.EmpireSymbolId = GetDefinitionKey<EmpireSymbolDefinition>(slot.EmpireSymbol, 0xFF);
				slotInfo.PersonaContent = slot.PersonaSummary.PersonaContent;
				slotInfo.AvatarSummary = slot.AvatarSummary;
			}
			using (BinaryMemoryStream stream = new BinaryMemoryStream())
			{
				// The header is packed and its bytes are handed to the service before the stream
				// is disposed.
				header.Pack(stream);
				transactionService.SetPublisherBuffer(stream.ToArray());
			}
		}

		private static byte GetDefinitionKey<T>(StaticString name, byte missingKey) where T : DatatableElementWithByteKey
		{
			T definition = null;
			IDatabase<T> database = Databases.GetDatabase<T>(false);
			// Returns missingKey when the name is null or empty, the database is absent, or the
			// lookup fails. Otherwise it returns the definition's byte key.
			return !StaticString.IsNullOrEmpty(name) && database != null && database.TryGetValue(name, out definition) ? definition.Key : missingKey;
		}
		protected override void OnEndHide(bool instant)
		{
			ClearList();
		}

		private void ClearList()
		{
			// Both pools feed one list, so PublisherEvent decides which pool each item goes back
			// to.
			for (int i = stateShareInfoItemsList.Count, j = 0; j < i; j++)
			{
				StateShareInfoItem stateShareInfoItem = stateShareInfoItemsList[j];
				stateShareInfoItem.Unbind();
				if (stateShareInfoItem.PublisherEvent)
				{
					publishedItemsPool.ReleaseItem(stateShareInfoItem);
				}
				else
				{
					completedItemsPool.ReleaseItem(stateShareInfoItem);
				}
			}
			stateShareInfoItemsList.Clear();
		}

		private void StateShareTabToggle_Switch(IUIToggle toggle, bool state)
		{
			for (int i = stateShareTabs.Count, j = 0; j < i; j++)
			{
				// Toggles are compared by reference. The switched toggle and its tab are turned on
				// and every other pair is turned off, whatever the incoming state.
				bool isSwitchedToggle = stateShareTabs[j].Toggle == toggle;
				stateShareTabs[j].Toggle.State = isSwitchedToggle;
				stateShareTabs[j].Tab.VisibleSelf = isSwitchedToggle;
			}
		}
	}
}
