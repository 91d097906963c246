/*
 * Fills a religion tooltip section in two stages. Bind checks the target's religion index against
 * the religion snapshot, starts an async details request through the effect mapper service, and at
 * once fills the leader, the count titles and the tenet list from the snapshot. When the request
 * completes, BindRequestedData writes the per-empire lists of religious states, holy sites and
 * followers. Tenet rows come from a pool that begins with the serialized sample row, grows by
 * instantiating copies under the tenet table, and is hidden again on Unbind. The detail lists
 * share one static StringBuilder, which is cleared between uses.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Cyrotor.Extensions;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips.Bricks
{
	public class ReligionDetailsTooltipBrick : AsyncTooltipBrick<ReligionDetailsAsyncOperation>
	{
		/// <summary>
		/// Hides every pooled tenet row, including the sample, so no row from the previous religion
		/// stays visible.
		/// </summary>
		public override void Unbind()
		{
			int count = this.allTenetItems.Count;
			for (int i = 0; i < count; i++)
			{
				this.allTenetItems[i].UITransform.VisibleSelf = false;
			}
			base.Unbind();
		}

		/// <summary>
		/// Registers the sample row in the pool, and the Contains check keeps a repeated Load from
		/// adding it twice.
		/// </summary>
		protected override void Load()
		{
			base.Load();
			if (!this.allTenetItems.Contains(this.tenetItemSample))
			{
				this.allTenetItems.Add(this.tenetItemSample);
			}
		}

		protected override bool Bind(string message, object target, object context)
		{
			if (!base.Bind(message, target, context))
			{
				return false;
			}
			IReligionIndexProvider religionIndexProvider = target as IReligionIndexProvider;
			if (religionIndexProvider == null)
			{
				return false;
			}
			int reigionIndex = religionIndexProvider.ReligionIndex;
			// Indices outside 0 to the snapshot's religion count are rejected before
			// RefreshBasicInfo indexes the snapshot with them.
			if (reigionIndex < 0)
			{
				return false;
			}
			if (reigionIndex >= Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Length)
			{
				return false;
			}
			IEffectMapperService service = Services.GetService<IEffectMapperService>();
			base.TrackAsyncOperation(service.GetReligionDetailsAsyncOperation(reigionIndex).UponCompletion(new Action<RequestAsyncOperation>(base.OnAsyncOperationCompleted)).UponException(new Action<RequestAsyncOperation, Exception>(base.OnAsyncOperationFailed)));
			// Basic info is drawn from the snapshot right away, without waiting for the request.
			this.RefreshBasicInfo(reigionIndex);
			return true;
		}

		protected override bool BindRequestedData(ReligionDetailsAsyncOperation asyncOperation)
		{
			this.RefreshDetailedInfo(asyncOperation.ReligionDetailsRequest);
			return true;
		}

		private void RefreshBasicInfo(int religionIndex)
		{
			ref ReligionInfo religionInfo = ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Data[religionIndex];
			bool hasLeader = religionInfo.LeaderEmpireIndex >= 0;
			// A religion held by one empire shows no religious-states title. The count passed is
			// NumberOfEmpires minus one, so 3 empires give 2.
			bool hasReligiousStates = religionInfo.NumberOfEmpires > 1;
			bool hasHolySites = religionInfo.HolySiteCount > 0;
			bool hasFollowers = religionInfo.FollowerCount > 0;
			this.religiousLeaderLabel.UITransform.VisibleSelf = hasLeader;
			if (hasLeader)
			{
				this.religiousLeaderLabel.Text = Utils.TextUtils.Localize("%ReligionDetailsTooltipLeader", Utils.GameUtils.GetEmpireName(religionInfo.LeaderEmpireIndex, EmpireColor.PrimaryDarken25, false, false), false);
			}
			this.religiousStateTitle.UITransform.VisibleSelf = hasReligiousStates;
			if (hasReligiousStates)
			{
				this.religiousStateTitle.Text = Utils.TextUtils.Localize("%ReligionDetailsTooltipReligiousStatesTitle", new LocalizedStringParameter[]
				{
					new LocalizedStringParameter
					{
						StringValue = "%ReligiousState",
						FloatValue = (float)(religionInfo.NumberOfEmpires - 1)
					}
				});
			}
			this.holySitesTitle.UITransform.VisibleSelf = hasHolySites;
			if (hasHolySites)
			{
				// Holy sites and followers use the same two-parameter form: the count as a
				// formatted number, then a key that carries the count as FloatValue.
				this.holySitesTitle.Text = Utils.TextUtils.Localize("%ReligionDetailsTooltipHolySitesTitle", new LocalizedStringParameter[]
				{
					new LocalizedStringParameter
					{
						StringValue = religionInfo.HolySiteCount.ToString(),
						Prefix = TextUtils.VariableFormattingBeginTag,
						Suffix = TextUtils.VariableFormattingEndTag
					},
					new LocalizedStringParameter
					{
						StringValue = "%HolySite",
						FloatValue = (float)religionInfo.HolySiteCount
					}
				});
			}
			this.followersTitle.UITransform.VisibleSelf = hasFollowers;
			if (hasFollowers)
			{
				this.followersTitle.Text = Utils.TextUtils.Localize("%ReligionDetailsTooltipFollowersTitle", new LocalizedStringParameter[]
				{
					new LocalizedStringParameter
					{
						StringValue = religionInfo.FollowerCount.ToString(),
						Prefix = TextUtils.VariableFormattingBeginTag,
						Suffix = TextUtils.VariableFormattingEndTag
					},
					new LocalizedStringParameter
					{
						StringValue = "%Follower",
						FloatValue = (float)religionInfo.FollowerCount
					}
				});
			}
			ref readonly ArrayWithFrame<TenetInfo> tenetInfos = ref Snapshots.ReligionSnapshot.PresentationData.TenetInfo;
			int shownTenetCount = 0;
			// Walks from the current tenet back through PreviousTenetIndex until it reaches -1, so
			// the newest tenet is visited first.
			int tenetIndex = Snapshots.ReligionSnapshot.PresentationData.ReligionInfo[religionIndex].CurrentTenetIndex;
			while (tenetIndex != -1)
			{
				ref TenetInfo tenetInfo = ref tenetInfos.Data[tenetIndex];
				TenetDefinition tenetDefinition;
				// A tenet whose definition is missing is logged and skipped without using a row,
				// but the walk still moves on to its predecessor.
				if (!Utils.GameUtils.Religion.TryGetTenetDefinition(tenetInfo.TenetDefinitionName, out tenetDefinition))
				{
					Diagnostics.LogWarning("TenetDefinition '{0}' does not exist.", new object[]
					{
						tenetInfo.TenetDefinitionName
					});
				}
				else
				{
					// New rows are inserted at the front of both the list and the sibling order,
					// and each visited tenet takes the row at Count minus shown minus 1. With only
					// the sample pooled and three tenets, the current tenet takes the sample; the
					// next one creates a row at index 0 and takes it, and so on. The oldest tenet
					// therefore ends up in the first row and the current one in the last.
					if (shownTenetCount >= this.allTenetItems.Count)
					{
						ReligionDetailsTooltipBrick_TenetItem newTenetItem = this.tenetItemsTable.UITransform.InstantiateChild(this.tenetItemSample.transform, null).GetComponent<ReligionDetailsTooltipBrick_TenetItem>();
						newTenetItem.transform.SetAsFirstSibling();
						this.allTenetItems.Insert(0, newTenetItem);
					}
					ReligionDetailsTooltipBrick_TenetItem tenetItem = this.allTenetItems[this.allTenetItems.Count - shownTenetCount - 1];
					tenetItem.Refresh(ref tenetInfo, tenetDefinition);
					tenetItem.UITransform.VisibleSelf = true;
					shownTenetCount++;
				}
				tenetIndex = tenetInfo.PreviousTenetIndex;
			}
			// Rows in front of the used ones, left over from a religion with more tenets, are
			// hidden.
			for (int i = this.allTenetItems.Count - shownTenetCount - 1; i >= 0; i--)
			{
				this.allTenetItems[i].UITransform.VisibleSelf = false;
			}
		}

		/// <summary>
		/// Each list is rebuilt only when its label is already visible. The request's per-empire
		/// arrays are read for every empire index in the game snapshot.
		/// </summary>
		private void RefreshDetailedInfo(RequestReligionDetails request)
		{
			ReligionDetailsTooltipBrick.StringBuilder.Clear();
			ref ReligionInfo religionInfo = ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Data[request.ReligionIndex];
			int length = Snapshots.GameSnapshot.PresentationData.EmpireInfo.Length;
			if (this.religionsStatesList.UITransform.VisibleSelf)
			{
				int leaderEmpireIndex = religionInfo.LeaderEmpireIndex;
				for (int i = 0; i < length; i++)
				{
					// Lists every empire flagged as a religious state except the leader. An
					// unflagged empire, or the leader, adds no line.
					if (leaderEmpireIndex != i && request.IsReligiousStatePerEmpire[i])
					{
						ReligionDetailsTooltipBrick.StringBuilder.AppendInNewLine(Utils.GameUtils.GetEmpireName(i, EmpireColor.PrimaryDarken25, false, false), "\n");
					}
				}
				this.religionsStatesList.Text = ReligionDetailsTooltipBrick.StringBuilder.ToString();
				ReligionDetailsTooltipBrick.StringBuilder.Clear();
			}
			if (this.holySitesList.UITransform.VisibleSelf)
			{
				for (int j = 0; j < length; j++)
				{
					// Empires with zero holy sites add no line. Each line gets the count as a
					// formatted number and the empire name in its colour.
					if (request.NumberOfHolySitesPerEmpire[j] != 0)
					{
						ReligionDetailsTooltipBrick.StringBuilder.AppendInNewLine(Utils.TextUtils.Localize("%ReligionDetailsTooltipHolySitesLine", new LocalizedStringParameter[]
						{
							new LocalizedStringParameter
							{
								StringValue = request.NumberOfHolySitesPerEmpire[j].ToString(),
								Prefix = TextUtils.VariableFormattingBeginTag,
								Suffix = TextUtils.VariableFormattingEndTag
							},
							new LocalizedStringParameter
							{
								StringValue = Utils.GameUtils.GetEmpireName(j, EmpireColor.PrimaryDarken25, false, false)
							}
						}), "\n");
					}
				}
				this.holySitesList.Text = ReligionDetailsTooltipBrick.StringBuilder.ToString();
				ReligionDetailsTooltipBrick.StringBuilder.Clear();
			}
			if (this.followersList.UITransform.VisibleSelf)
			{
				for (int k = 0; k < length; k++)
				{
					// Followers follow the same rule: only empires with a nonzero follower count
					// get a line.
					if (request.NumberOfFollowersPerEmpire[k] != 0)
					{
						ReligionDetailsTooltipBrick.StringBuilder.AppendInNewLine(Utils.TextUtils.Localize("%ReligionDetailsTooltipFollowersLine", new LocalizedStringParameter[]
						{
							new LocalizedStringParameter
							{
								StringValue = request.NumberOfFollowersPerEmpire[k].ToString(),
								Prefix = TextUtils.VariableFormattingBeginTag,
								Suffix = TextUtils.VariableFormattingEndTag
							},
							new LocalizedStringParameter
							{
								StringValue = Utils.GameUtils.GetEmpireName(k, EmpireColor.PrimaryDarken25, false, false)
							}
						}), "\n");
					}
				}
				this.followersList.Text = ReligionDetailsTooltipBrick.StringBuilder.ToString();
				ReligionDetailsTooltipBrick.StringBuilder.Clear();
			}
		}

		/// <summary>
		/// Pool of tenet rows in sibling order. Load fills it with the sample, and RefreshBasicInfo
		/// grows it.
		/// </summary>
		private List<ReligionDetailsTooltipBrick_TenetItem> allTenetItems = new List<ReligionDetailsTooltipBrick_TenetItem>();

		[SerializeField]
		private UILabel religiousLeaderLabel;

		[SerializeField]
		private UILabel religiousStateTitle;

		[SerializeField]
		private UILabel religionsStatesList;

		[SerializeField]
		private UILabel holySitesTitle;

		[SerializeField]
		private UILabel holySitesList;

		[SerializeField]
		private UILabel followersTitle;

		[SerializeField]
		private UILabel followersList;

		[SerializeField]
		private ReligionDetailsTooltipBrick_TenetItem tenetItemSample;

		[SerializeField]
		private UITable1D tenetItemsTable;

		/// <summary>
		/// This builder is static, so all instances share it. Each list clears it after reading, so
		/// the next list starts empty.
		/// </summary>
		private static readonly StringBuilder StringBuilder = new StringBuilder();
	}

	/// <summary>
	/// Row that shows one tenet's localized title and its translated effects.
	/// </summary>
	public class ReligionDetailsTooltipBrick_TenetItem : UIComponent
	{
		public void Refresh(ref TenetInfo tenetInfo, TenetDefinition definition)
		{
			this.title.Text = Utils.DataUtils.GetLocalizedTitle(tenetInfo.TenetDefinitionName);
			this.effects.Text = TenetDefinitionExtension.TranslateEffects(definition);
		}

		[SerializeField]
		private UILabel title;

		[SerializeField]
		private UILabel effects;
	}
}
