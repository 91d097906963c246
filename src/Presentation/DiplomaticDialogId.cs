/*
 * Turns one diplomatic transaction into a pair of dialog reaction triggers: one for the side that
 * started it and one for the side it is addressed to. GetDialogId branches on the transaction's
 * type. It then reads the transaction's two numeric info fields as whichever game enum that type
 * implies (badge, action, grievance action and category, diplomatic states, greeting type or mood
 * message) and looks up a fixed pair. Both outputs start at the None trigger, so any case the code
 * does not assign leaves that side at None. Some unknown values throw ArgumentOutOfRangeException,
 * while others fall through to None without an error. Names and Count describe the trigger enum
 * through reflection and do not depend on GetDialogId.
 */
using System;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.Presentation
{
	/// <summary>
	/// Static holder for the trigger enum and its lookup; apart from the lazily built name cache it
	/// keeps no state, so GetDialogId's result depends only on the transaction passed in.
	/// </summary>
	public static class DiplomaticDialogId
	{
		/// <summary>
		/// Trigger identifiers used to key dialog reactions. Values are implicit and run up from
		/// zero in declaration order, so inserting or reordering members changes the integer value
		/// of every later member.
		/// </summary>
		public enum Enum
		{
			ReactionTrigger_None,
			/// <summary>
			/// Alias sharing value zero with ReactionTrigger_None; zero is also what an
			/// uninitialized field of this type holds, so a default value reads as no trigger.
			/// </summary>
			None = ReactionTrigger_None,
			ReactionTrigger_GreetDefault,
			ReactionTrigger_GreetFirstMeeting,
			ReactionTrigger_GreetHero,
			ReactionTrigger_GreetMerchant,
			ReactionTrigger_GreetMonster,
			ReactionTrigger_GreetPacifist,
			ReactionTrigger_GreetThief,
			ReactionTrigger_GreetWarrior,
			ReactionTrigger_ReceiveTreatyProposition,
			ReactionTrigger_ReceiveDefusalProposition,
			ReactionTrigger_SendWithdrawProposition,
			ReactionTrigger_ReceiveWithdrawProposition,
			ReactionTrigger_SendCounterProposition,
			ReactionTrigger_ReceiveCounterProposition,
			ReactionTrigger_SendFormalEndTreaty,
			ReactionTrigger_ReceiveFormalEndTreaty,
			ReactionTrigger_SendRefuseProposition,
			ReactionTrigger_ReceiveRefuseProposition,
			ReactionTrigger_SendAcceptProposition,
			ReactionTrigger_ReceiveAcceptProposition,
			ReactionTrigger_SendAcceptDemands,
			ReactionTrigger_ReceiveAcceptDemands,
			ReactionTrigger_SendRenounceGrievance,
			ReactionTrigger_ReceiveRenounceGrievance,
			ReactionTrigger_SendFormalWar,
			ReactionTrigger_ReceiveFormalWar,
			ReactionTrigger_SendSurpriseWar,
			ReactionTrigger_ReceiveSurpriseWar,
			ReactionTrigger_SendNuclearWar,
			ReactionTrigger_ReceiveNuclearWar,
			ReactionTrigger_SendSurrender,
			ReactionTrigger_ReceiveSurrender,
			ReactionTrigger_SendWithdrawDemands,
			ReactionTrigger_ReceiveWithdrawDemands,
			ReactionTrigger_SendAcceptDemandsWithApology,
			ReactionTrigger_ReceiveAcceptDemandsWithApology,
			ReactionTrigger_SendInsultProposition,
			ReactionTrigger_ReceiveInsultProposition,
			ReactionTrigger_SendRidiculeDemands,
			ReactionTrigger_ReceiveRidiculeDemands,
			ReactionTrigger_SendForgiveGrievance,
			ReactionTrigger_ReceiveForgiveGrievance,
			ReactionTrigger_ReceiveBuyResource,
			ReactionTrigger_SendBuyResource,
			ReactionTrigger_ReceiveAcceptCounterProposition,
			ReactionTrigger_SendAcceptCounterProposition,
			ReactionTrigger_ReceiveWithdrawCounterProposition,
			ReactionTrigger_SendWithdrawCounterProposition,
			ReactionTrigger_ReceiveRefuseCounterProposition,
			ReactionTrigger_SendRefuseCounterProposition,
			ReactionTrigger_ReceiveAdditionalDemand,
			ReactionTrigger_SendAdditionalDemand,
			ReactionTrigger_SendInitialInterventionDemand,
			ReactionTrigger_SendInitialAggressionDemand,
			ReactionTrigger_SendInitialBorderDemand,
			ReactionTrigger_SendInitialDemandDefault,
			ReactionTrigger_SendInitialEmancipationDemand,
			ReactionTrigger_SendInitialIdeologicalDemand,
			ReactionTrigger_SendInitialVassalisationDemand,
			ReactionTrigger_SendInitialReligiousDemand,
			ReactionTrigger_SendInitialTributeDemand,
			ReactionTrigger_SendInitialDiplomaticDemand,
			ReactionTrigger_ReceiveInitialDemand,
			ReactionTrigger_SendProposePeaceToPartnership,
			ReactionTrigger_SendProposePartnershipToAlliance,
			ReactionTrigger_SendProposeWarToPeace,
			ReactionTrigger_SendProposeCrisisToPeace,
			ReactionTrigger_SendProposeDisputeToPartnership,
			ReactionTrigger_SendProposeImpasseToAlliance,
			ReactionTrigger_FriendlyPleasant,
			ReactionTrigger_FriendlyAppeasing,
			ReactionTrigger_FriendlyBound,
			ReactionTrigger_AppeasingPleasant,
			ReactionTrigger_SuspiciousAggressive,
			ReactionTrigger_BoundFriendly,
			ReactionTrigger_SuperiorPleasant,
			ReactionTrigger_SuperiorAggressive,
			ReactionTrigger_PositiveHatefilled,
			ReactionTrigger_PositiveAggressive,
			ReactionTrigger_PositiveSuspicious,
			ReactionTrigger_PositiveNeedy,
			ReactionTrigger_PositiveVexed,
			ReactionTrigger_PositiveProtective,
			ReactionTrigger_PositiveCondescending,
			ReactionTrigger_PositiveTyrannical,
			ReactionTrigger_PositiveHesitant,
			ReactionTrigger_NeutralProtective,
			ReactionTrigger_NeutralCondescending,
			ReactionTrigger_NeutralTyrannical,
			ReactionTrigger_NeutralAggressive,
			ReactionTrigger_NeutralSuspicious,
			ReactionTrigger_NeutralPleasant,
			ReactionTrigger_NeedyVexed,
			ReactionTrigger_NeedyHesitant,
			ReactionTrigger_HesitantVexed,
			ReactionTrigger_CondescendingTyrannical,
			ReactionTrigger_PleasantAppeasing,
			ReactionTrigger_PleasantFriendly,
			ReactionTrigger_VexedHesitant,
			ReactionTrigger_NeutralHatefilled,
			ReactionTrigger_AggressiveSullen,
			ReactionTrigger_AggressiveHatefilled,
			ReactionTrigger_NegativeHesitant,
			ReactionTrigger_HatefilledSullen,
			ReactionTrigger_HatefilledAggressive,
			ReactionTrigger_SullenHatefilled,
			ReactionTrigger_SullenAggressive,
			ReactionTrigger_SuperiorHesitant,
			ReactionTrigger_NegativeProtective,
			ReactionTrigger_NegativeCondescending,
			ReactionTrigger_NegativeTyrannical,
			ReactionTrigger_UnknownPleasant,
			ReactionTrigger_UnknownProtective,
			ReactionTrigger_UnknownSuspicious,
			ReactionTrigger_UnknownAggressive,
			ReactionTrigger_NeutralSullen,
			ReactionTrigger_NegativeVexed,
			ReactionTrigger_SuperiorHatefilled,
			ReactionTrigger_NeutralNeedy,
			ReactionTrigger_VexedNeedy,
			ReactionTrigger_AppeasingFriendly,
			ReactionTrigger_BoundAppeasing,
			ReactionTrigger_SuspiciousHatefilled,
			ReactionTrigger_NeutralFriendly,
			ReactionTrigger_PositiveSullen,
			ReactionTrigger_NegativePleasant,
			ReactionTrigger_SuperiorFriendly,
			ReactionTrigger_SuperiorVexed,
			ReactionTrigger_AppeasingBound,
			ReactionTrigger_BoundPleasant,
			ReactionTrigger_ProtectiveCondescending,
			ReactionTrigger_SuspiciousSullen,
			ReactionTrigger_AggressiveSuspicious,
			ReactionTrigger_PositiveNegative,
			ReactionTrigger_PositiveSuperior,
			ReactionTrigger_NeutralPositive,
			ReactionTrigger_NeutralNegative,
			ReactionTrigger_NeutralSuperior,
			ReactionTrigger_NegativePositive,
			ReactionTrigger_NegativeSuperior,
			ReactionTrigger_SuperiorPositive,
			ReactionTrigger_SuperiorNegative,
			ReactionTrigger_SuperiorNeedy,
			ReactionTrigger_ProtectiveTyrannical,
			ReactionTrigger_InferiorPleasant,
			ReactionTrigger_InferiorHesitant,
			ReactionTrigger_InferiorAggressive,
			ReactionTrigger_InferiorHateFilled,
			ReactionTrigger_InferiorSullen,
			ReactionTrigger_ReverentialAfraid,
			ReactionTrigger_InferiorFriendly,
			ReactionTrigger_AfraidReverential,
			ReactionTrigger_PositiveReverential,
			ReactionTrigger_PositiveAfraid,
			ReactionTrigger_PositiveJealous,
			ReactionTrigger_NeutralReverential,
			ReactionTrigger_NeutralAfraid,
			ReactionTrigger_NeutralJealous,
			ReactionTrigger_NegativeReverential,
			ReactionTrigger_NegativeAfraid,
			ReactionTrigger_NegativeJealous,
			ReactionTrigger_NeutralInferior,
			ReactionTrigger_PositiveInferior,
			ReactionTrigger_NegativeInferior,
			ReactionTrigger_InferiorNeutral,
			ReactionTrigger_InferiorPositive,
			ReactionTrigger_InferiorNegative,
			ReactionTrigger_ReceiveStallDemands,
			ReactionTrigger_SendStallDemands,
			ReactionTrigger_SendSurpriseEndTreaty,
			ReactionTrigger_ReceiveSurpriseEndTreaty,
			ReactionTrigger_GreetAsWarWithThirdPartyVictim,
			ReactionTrigger_GreetAsWarWithThirdPartyCulprit,
			ReactionTrigger_GreetFormalWarAvailableSoon,
			ReactionTrigger_GreetFormalWarAvailableNextTurn
		}

		/// <summary>
		/// Computed once by reflection when the class is first initialized, so adding members to
		/// Enum updates it without further edits.
		/// </summary>
		public static readonly int Count = System.Enum.GetValues(typeof(Enum)).Length;

		/// <summary>
		/// Cache behind Names; stays null until the first read.
		/// </summary>
		private static string[] names = null;

		/// <summary>
		/// Returns every declared name, including the None alias, sorted by underlying value as
		/// Enum.GetNames does. Because None and ReactionTrigger_None share zero, the array holds
		/// one more name than there are distinct values, so past zero a position in it does not
		/// equal the enum value. The same array instance is handed to every caller, so writing into
		/// it changes what later callers see.
		/// </summary>
		public static string[] Names
		{
			get
			{
				// The reflection call runs only while the cache is empty; every later read returns
				// the stored array.
				if (names == null)
				{
					names = System.Enum.GetNames(typeof(Enum));
				}
				return names;
			}
		}

		/// <summary>
		/// Picks the two triggers for one transaction: initiatorId for the side that started it and
		/// otherId for the addressed side. Each branch tests a different value of
		/// transaction.Transaction, so at most one branch matches, even where a new if starts a
		/// later chain. PrimaryTransactionInfo and SecondaryTransactionInfo carry no fixed meaning;
		/// each branch casts them to its own enum. A transaction type not tested anywhere below
		/// returns None for both sides.
		/// </summary>
		public static void GetDialogId(ref DiplomaticTransaction transaction, out Enum initiatorId, out Enum otherId)
		{
			// Both outputs start at None so that every path, including cases that break without
			// assigning, leaves them set as out parameters require; None is the result for any
			// side a branch does not set.
			initiatorId = Enum.ReactionTrigger_None;
			otherId = Enum.ReactionTrigger_None;
			// Buying a resource is the one type that reads neither info field; it always yields
			// the fixed send and receive pair.
			if (transaction.Transaction == DiplomaticTransactionType.BuyResource)
			{
				initiatorId = Enum.ReactionTrigger_SendBuyResource;
				otherId = Enum.ReactionTrigger_ReceiveBuyResource;
			}
			else if (transaction.Transaction == DiplomaticTransactionType.DiplomaticBadge)
			{
				// Primary info holds a badge. Only otherId is set, so the initiator stays None and
				// the addressed side gets the greeting for that badge. Example: a Thief badge
				// yields (None, GreetThief).
				switch ((DiplomaticBadge)transaction.PrimaryTransactionInfo)
				{
				case DiplomaticBadge.Monster:
					otherId = Enum.ReactionTrigger_GreetMonster;
					break;
				case DiplomaticBadge.Hero:
					otherId = Enum.ReactionTrigger_GreetHero;
					break;
				case DiplomaticBadge.Pacifist:
					otherId = Enum.ReactionTrigger_GreetPacifist;
					break;
				case DiplomaticBadge.Thief:
					otherId = Enum.ReactionTrigger_GreetThief;
					break;
				case DiplomaticBadge.Warrior:
					otherId = Enum.ReactionTrigger_GreetWarrior;
					break;
				case DiplomaticBadge.Merchant:
					otherId = Enum.ReactionTrigger_GreetMerchant;
					break;
				default:
					// Any badge outside the six listed, including an integer that names no badge,
					// throws instead of returning None.
					throw new ArgumentOutOfRangeException();
				}
			}
			else if (transaction.Transaction == DiplomaticTransactionType.DiplomaticAction)
			{
				// Primary info is the action. Secondary info is read here only as a surprise flag,
				// and only the TerminateCooperationPropositionType case uses it.
				DiplomaticAction diplomaticAction = (DiplomaticAction)transaction.PrimaryTransactionInfo;
				// Any positive value counts as a surprise; zero and negatives count as formal.
				// Example: secondary 1 turns an end of treaty into the surprise pair, and 0 gives
				// the formal pair.
				bool isSurprise = transaction.SecondaryTransactionInfo > 0;
				switch (diplomaticAction)
				{
				// A surprise war sets its own pair directly and does not consult isSurprise.
				case DiplomaticAction.SurpriseWar:
					initiatorId = Enum.ReactionTrigger_SendSurpriseWar;
					otherId = Enum.ReactionTrigger_ReceiveSurpriseWar;
					break;
				// NuclearWar and AcceptSurpriseProposal break without assigning, so both sides
				// keep None; unlike the default case, they do not throw.
				case DiplomaticAction.NuclearWar:
					break;
				case DiplomaticAction.AcceptSurpriseProposal:
					break;
				// A formal war with a third-party victim produces the same pair as a plain formal
				// war.
				case DiplomaticAction.FormalWar:
				case DiplomaticAction.FormalWarThirdPartyVictim:
					initiatorId = Enum.ReactionTrigger_SendFormalWar;
					otherId = Enum.ReactionTrigger_ReceiveFormalWar;
					break;
				// Stalling demands is reported with the accept-proposition pair, the same as
				// accepting a proposal.
				case DiplomaticAction.AcceptProposal:
				case DiplomaticAction.StallDemands:
					initiatorId = Enum.ReactionTrigger_SendAcceptProposition;
					otherId = Enum.ReactionTrigger_ReceiveAcceptProposition;
					break;
				// These two actions share the war-to-peace send trigger, and the addressed side
				// gets the generic defusal-proposal trigger.
				case DiplomaticAction.ProposeWarToPeacePropositionType:
				case DiplomaticAction.SendImpasseToDisputePropositionType:
					initiatorId = Enum.ReactionTrigger_SendProposeWarToPeace;
					otherId = Enum.ReactionTrigger_ReceiveDefusalProposition;
					break;
				// Unlike the defusal proposals around it, this action gives the addressed side the
				// treaty-proposition trigger.
				case DiplomaticAction.ProposePeaceToPartnershipPropositionType:
					initiatorId = Enum.ReactionTrigger_SendProposePartnershipToAlliance;
					otherId = Enum.ReactionTrigger_ReceiveTreatyProposition;
					break;
				// Crisis-to-peace and dispute-to-impasse proposals share the crisis-to-peace send
				// trigger and the defusal receive trigger.
				case DiplomaticAction.ProposeCrisisToPeacePropositionType:
				case DiplomaticAction.SendDisputeToImpassePropositionType:
					initiatorId = Enum.ReactionTrigger_SendProposeCrisisToPeace;
					otherId = Enum.ReactionTrigger_ReceiveDefusalProposition;
					break;
				// Starting a counter proposition and the counter proposal itself share one pair.
				// Accepting or rejecting a counter proposal arrives as the separate
				// CounterProposal transaction type, which is handled further down.
				case DiplomaticAction.CounterPropositionStartPropositionType:
				case DiplomaticAction.CounterProposal:
					initiatorId = Enum.ReactionTrigger_SendCounterProposition;
					otherId = Enum.ReactionTrigger_ReceiveCounterProposition;
					break;
				// Withdrawing a proposition, surprise or not, maps to the withdraw-demands pair.
				case DiplomaticAction.WithdrawPropositionType:
				case DiplomaticAction.WithdrawSurpriseProposal:
					initiatorId = Enum.ReactionTrigger_SendWithdrawDemands;
					otherId = Enum.ReactionTrigger_ReceiveWithdrawDemands;
					break;
				// All four rejection variants collapse into the single refuse-proposition pair.
				case DiplomaticAction.RejectProposal:
				case DiplomaticAction.RejectDefusalProposal:
				case DiplomaticAction.RejectCounterProposal:
				case DiplomaticAction.RejectSurpriseProposal:
					initiatorId = Enum.ReactionTrigger_SendRefuseProposition;
					otherId = Enum.ReactionTrigger_ReceiveRefuseProposition;
					break;
				// Insults to ordinary and to surprise proposals share one pair.
				case DiplomaticAction.InsultProposal:
				case DiplomaticAction.InsultSurpriseProposal:
					initiatorId = Enum.ReactionTrigger_SendInsultProposition;
					otherId = Enum.ReactionTrigger_ReceiveInsultProposition;
					break;
				// The only action whose result depends on isSurprise: a positive secondary value
				// gives the surprise end-of-treaty pair, and anything else gives the formal pair.
				case DiplomaticAction.TerminateCooperationPropositionType:
					if (isSurprise)
					{
						initiatorId = Enum.ReactionTrigger_SendSurpriseEndTreaty;
						otherId = Enum.ReactionTrigger_ReceiveSurpriseEndTreaty;
					}
					else
					{
						initiatorId = Enum.ReactionTrigger_SendFormalEndTreaty;
						otherId = Enum.ReactionTrigger_ReceiveFormalEndTreaty;
					}
					break;
				// ReceiveDMCompleted maps to the accept-demands pair; the next case maps
				// ReceiveDMPardon to the stall-demands pair.
				case DiplomaticAction.ReceiveDMCompleted:
					initiatorId = Enum.ReactionTrigger_SendAcceptDemands;
					otherId = Enum.ReactionTrigger_ReceiveAcceptDemands;
					break;
				case DiplomaticAction.ReceiveDMPardon:
					initiatorId = Enum.ReactionTrigger_SendStallDemands;
					otherId = Enum.ReactionTrigger_ReceiveStallDemands;
					break;
				// All four vassalize and incorporate proposals, whether aimed at partnership or
				// alliance, use the peace-to-partnership send trigger with the treaty-proposition
				// receive trigger.
				case DiplomaticAction.VassalizeToPartnerPropositionType:
				case DiplomaticAction.VassalizeToAlliancePropositionType:
				case DiplomaticAction.IncorporateToPartnerPropositionType:
				case DiplomaticAction.IncorporateToAlliancePropositionType:
					initiatorId = Enum.ReactionTrigger_SendProposePeaceToPartnership;
					otherId = Enum.ReactionTrigger_ReceiveTreatyProposition;
					break;
				// Freezing and unfreezing, for either the AI or the player, reuse the formal
				// end-of-treaty pair.
				case DiplomaticAction.FreezeAI:
				case DiplomaticAction.FreezePlayer:
				case DiplomaticAction.UnfreezeAI:
				case DiplomaticAction.UnfreezePlayer:
					initiatorId = Enum.ReactionTrigger_SendFormalEndTreaty;
					otherId = Enum.ReactionTrigger_ReceiveFormalEndTreaty;
					break;
				// A plain DiplomaticProposal uses the same pair as AcceptProposal.
				case DiplomaticAction.DiplomaticProposal:
					initiatorId = Enum.ReactionTrigger_SendAcceptProposition;
					otherId = Enum.ReactionTrigger_ReceiveAcceptProposition;
					break;
				// These completed or effect actions are listed so that they return None for both
				// sides instead of reaching the throwing default; the two assignments restate the
				// starting values.
				case DiplomaticAction.ReceiveDMFailed:
				case DiplomaticAction.SendInitialDemandsComplete:
				case DiplomaticAction.SendBorderConflictWarningFailed:
				case DiplomaticAction.SendVictoryByPlayerIdeologyCompleted:
				case DiplomaticAction.SendVictoryByAIIdeologyCompleted:
				case DiplomaticAction.SendVictoryByPuppeteerIdeologyCompleted:
				case DiplomaticAction.SendDominationCompleted:
				case DiplomaticAction.SendTechnologyCompleted:
				case DiplomaticAction.SendCultureCompleted:
				case DiplomaticAction.SendEconomyCompleted:
				case DiplomaticAction.RaftActivationToEffect:
					initiatorId = Enum.ReactionTrigger_None;
					otherId = Enum.ReactionTrigger_None;
					break;
				// The pair is reversed here: otherId receives SendSurrender and initiatorId
				// receives ReceiveSurrender, so the Send trigger goes to the addressed side.
				case DiplomaticAction.RejectWarProposal:
					otherId = Enum.ReactionTrigger_SendSurrender;
					initiatorId = Enum.ReactionTrigger_ReceiveSurrender;
					break;
				// Produces the same reversed surrender pair as RejectWarProposal.
				case DiplomaticAction.SendCapitulationCompleted:
					otherId = Enum.ReactionTrigger_SendSurrender;
					initiatorId = Enum.ReactionTrigger_ReceiveSurrender;
					break;
				// This completed action leaves both sides at None; any unlisted action throws.
				case DiplomaticAction.SendVassalizeByCapitulationCompleted:
					break;
				// Any action without a case, including undefined integer values, throws. A new
				// DiplomaticAction member added without a case here makes every transaction
				// carrying it throw.
				default:
					throw new ArgumentOutOfRangeException();
				}
			}
			else if (transaction.Transaction == DiplomaticTransactionType.CounterProposal)
			{
				// Primary info reuses DiplomaticAction, but only accept and reject are handled as
				// replies to a counter proposal.
				switch ((DiplomaticAction)transaction.PrimaryTransactionInfo)
				{
				case DiplomaticAction.AcceptProposal:
					initiatorId = Enum.ReactionTrigger_SendAcceptCounterProposition;
					otherId = Enum.ReactionTrigger_ReceiveAcceptCounterProposition;
					break;
				case DiplomaticAction.RejectProposal:
					initiatorId = Enum.ReactionTrigger_SendRefuseCounterProposition;
					otherId = Enum.ReactionTrigger_ReceiveRefuseCounterProposition;
					break;
				default:
					// Every other action throws here, including actions that the DiplomaticAction
					// branch accepts.
					throw new ArgumentOutOfRangeException();
				}
			}
			else if (transaction.Transaction == DiplomaticTransactionType.Grievance)
			{
				// Primary info is the grievance action. Secondary info is either a negative marker
				// or a grievance category.
				DiplomaticGrievanceAction diplomaticGrievanceAction = (DiplomaticGrievanceAction)transaction.PrimaryTransactionInfo;
				if (diplomaticGrievanceAction == DiplomaticGrievanceAction.Generate)
				{
					// A negative secondary value selects the additional-demand pair without
					// reading a category; zero and above are cast to DiplomaticGrievanceCategory.
					if (transaction.SecondaryTransactionInfo < 0)
					{
						initiatorId = Enum.ReactionTrigger_SendAdditionalDemand;
						otherId = Enum.ReactionTrigger_ReceiveAdditionalDemand;
					}
					else
					{
						// Each category has its own send trigger, while the addressed side gets
						// the shared ReceiveInitialDemand. Example: a secondary equal to Border
						// gives (SendInitialBorderDemand, ReceiveInitialDemand).
						switch ((DiplomaticGrievanceCategory)transaction.SecondaryTransactionInfo)
						{
						case DiplomaticGrievanceCategory.Aggression:
							initiatorId = Enum.ReactionTrigger_SendInitialAggressionDemand;
							otherId = Enum.ReactionTrigger_ReceiveInitialDemand;
							break;
						case DiplomaticGrievanceCategory.Border:
							initiatorId = Enum.ReactionTrigger_SendInitialBorderDemand;
							otherId = Enum.ReactionTrigger_ReceiveInitialDemand;
							break;
						case DiplomaticGrievanceCategory.Emancipation:
							initiatorId = Enum.ReactionTrigger_SendInitialEmancipationDemand;
							otherId = Enum.ReactionTrigger_ReceiveInitialDemand;
							break;
						case DiplomaticGrievanceCategory.Ideology:
							initiatorId = Enum.ReactionTrigger_SendInitialIdeologicalDemand;
							otherId = Enum.ReactionTrigger_ReceiveInitialDemand;
							break;
						case DiplomaticGrievanceCategory.Intervention:
							initiatorId = Enum.ReactionTrigger_SendInitialInterventionDemand;
							otherId = Enum.ReactionTrigger_ReceiveInitialDemand;
							break;
						case DiplomaticGrievanceCategory.Religion:
							initiatorId = Enum.ReactionTrigger_SendInitialReligiousDemand;
							otherId = Enum.ReactionTrigger_ReceiveInitialDemand;
							break;
						case DiplomaticGrievanceCategory.Vassalization:
							initiatorId = Enum.ReactionTrigger_SendInitialVassalisationDemand;
							otherId = Enum.ReactionTrigger_ReceiveInitialDemand;
							break;
						case DiplomaticGrievanceCategory.Diplomatic:
							initiatorId = Enum.ReactionTrigger_SendInitialDiplomaticDemand;
							otherId = Enum.ReactionTrigger_ReceiveInitialDemand;
							break;
						default:
							// Any category value outside the eight listed throws, and the
							// exception reports the offending category.
							throw new ArgumentOutOfRangeException("DiplomaticGrievanceCategory", (DiplomaticGrievanceCategory)transaction.SecondaryTransactionInfo, null);
						}
					}
				}
				else if (diplomaticGrievanceAction == DiplomaticGrievanceAction.Remove)
				{
					// Removing a grievance maps to the renounce pair. A grievance action other
					// than Generate or Remove leaves both sides at None without throwing.
					initiatorId = Enum.ReactionTrigger_SendRenounceGrievance;
					otherId = Enum.ReactionTrigger_ReceiveRenounceGrievance;
				}
			}
			// Starts a new if rather than an else-if, but stays exclusive with the chain above
			// because it tests a different transaction type.
			if (transaction.Transaction == DiplomaticTransactionType.DiplomaticState)
			{
				// Primary info is the current state; the next line reads secondary info as the
				// proposed target state.
				DiplomaticState diplomaticState = (DiplomaticState)transaction.PrimaryTransactionInfo;
				DiplomaticState targetDiplomaticState = (DiplomaticState)transaction.SecondaryTransactionInfo;
				// Each current state has only one target that produces triggers; any other target
				// breaks with both sides at None. Example: Partnership to Alliance gives
				// (SendProposePartnershipToAlliance, ReceiveTreatyProposition), while Partnership
				// to Neutral gives (None, None).
				switch (diplomaticState)
				{
				// Moves from Neutral and from Partnership give the addressed side the
				// treaty-proposition trigger; the cases from Crisis onward give the defusal
				// trigger instead.
				case DiplomaticState.Neutral:
					if (targetDiplomaticState == DiplomaticState.Partnership)
					{
						initiatorId = Enum.ReactionTrigger_SendProposePeaceToPartnership;
						otherId = Enum.ReactionTrigger_ReceiveTreatyProposition;
					}
					break;
				case DiplomaticState.Partnership:
					if (targetDiplomaticState == DiplomaticState.Alliance)
					{
						initiatorId = Enum.ReactionTrigger_SendProposePartnershipToAlliance;
						otherId = Enum.ReactionTrigger_ReceiveTreatyProposition;
					}
					break;
				// Crisis and Truce share the crisis-to-peace pair when the target is Neutral.
				case DiplomaticState.Crisis:
				case DiplomaticState.Truce:
					if (targetDiplomaticState == DiplomaticState.Neutral)
					{
						initiatorId = Enum.ReactionTrigger_SendProposeCrisisToPeace;
						otherId = Enum.ReactionTrigger_ReceiveDefusalProposition;
					}
					break;
				// Dispute to Partnership and Impasse to Alliance each have their own send trigger
				// but share the defusal receive trigger.
				case DiplomaticState.Dispute:
					if (targetDiplomaticState == DiplomaticState.Partnership)
					{
						initiatorId = Enum.ReactionTrigger_SendProposeDisputeToPartnership;
						otherId = Enum.ReactionTrigger_ReceiveDefusalProposition;
					}
					break;
				case DiplomaticState.Impasse:
					if (targetDiplomaticState == DiplomaticState.Alliance)
					{
						initiatorId = Enum.ReactionTrigger_SendProposeImpasseToAlliance;
						otherId = Enum.ReactionTrigger_ReceiveDefusalProposition;
					}
					break;
				// Both war states need Partnership as the target, not Neutral, to produce the
				// war-to-peace pair.
				case DiplomaticState.War:
				case DiplomaticState.NuclearWar:
					if (targetDiplomaticState == DiplomaticState.Partnership)
					{
						initiatorId = Enum.ReactionTrigger_SendProposeWarToPeace;
						otherId = Enum.ReactionTrigger_ReceiveDefusalProposition;
					}
					break;
				default:
					// A current state without a case throws, whereas an unmatched target within a
					// listed state returns None without an error.
					throw new ArgumentOutOfRangeException("DiplomaticState", diplomaticState, null);
				}
			}
			else if (transaction.Transaction == DiplomaticTransactionType.DiplomaticGreeting)
			{
				// Greetings read the secondary info, not the primary; the primary is not used in
				// this branch.
				switch ((DiplomaticGreetingsType)transaction.SecondaryTransactionInfo)
				{
				// With no greeting type, the initiator stays None and the addressed side gets the
				// default greeting.
				case DiplomaticGreetingsType.None:
					initiatorId = Enum.ReactionTrigger_None;
					otherId = Enum.ReactionTrigger_GreetDefault;
					break;
				// On a first meeting, the initiator gets the first-meeting trigger and the
				// addressed side the default greeting. The voice variant below moves the
				// first-meeting trigger to the addressed side and leaves the initiator at None.
				case DiplomaticGreetingsType.FirstMeeting:
					initiatorId = Enum.ReactionTrigger_GreetFirstMeeting;
					otherId = Enum.ReactionTrigger_GreetDefault;
					break;
				case DiplomaticGreetingsType.FirstMeetingVoice:
					initiatorId = Enum.ReactionTrigger_None;
					otherId = Enum.ReactionTrigger_GreetFirstMeeting;
					break;
				// The remaining greeting types set only otherId. This switch has no default case,
				// so an unlisted greeting value returns (None, None) without throwing.
				case DiplomaticGreetingsType.WarWithThirdParty_Culprit:
					initiatorId = Enum.ReactionTrigger_None;
					otherId = Enum.ReactionTrigger_GreetAsWarWithThirdPartyCulprit;
					break;
				case DiplomaticGreetingsType.WarWithThirdParty_Victim:
					initiatorId = Enum.ReactionTrigger_None;
					otherId = Enum.ReactionTrigger_GreetAsWarWithThirdPartyVictim;
					break;
				case DiplomaticGreetingsType.FormalWarAvailableSoon:
					initiatorId = Enum.ReactionTrigger_None;
					otherId = Enum.ReactionTrigger_GreetFormalWarAvailableSoon;
					break;
				case DiplomaticGreetingsType.FormalWarAvailableNextTurn:
					initiatorId = Enum.ReactionTrigger_None;
					otherId = Enum.ReactionTrigger_GreetFormalWarAvailableNextTurn;
					break;
				}
			}
			// Another standalone if. Mood transactions set only initiatorId, so otherId stays None
			// for every mood message.
			if (transaction.Transaction == DiplomaticTransactionType.DiplomaticMood)
			{
				// Primary info is the mood-change message. Example: NeutralToPleasant gives
				// (NeutralPleasant, None). This switch has no default case, so an unlisted message
				// returns None for both sides instead of throwing.
				switch ((AIMoodMessage)transaction.PrimaryTransactionInfo)
				{
				case AIMoodMessage.PleasantToFriendly:
					initiatorId = Enum.ReactionTrigger_PleasantFriendly;
					break;
				case AIMoodMessage.FriendyToPleasant:
					initiatorId = Enum.ReactionTrigger_FriendlyPleasant;
					break;
				case AIMoodMessage.FriendyToAppeasing:
					initiatorId = Enum.ReactionTrigger_FriendlyAppeasing;
					break;
				// FriendyToBound produces the same FriendlyAppeasing trigger as
				// FriendyToAppeasing.
				case AIMoodMessage.FriendyToBound:
					initiatorId = Enum.ReactionTrigger_FriendlyAppeasing;
					break;
				case AIMoodMessage.AppeasingToPleasant:
					initiatorId = Enum.ReactionTrigger_AppeasingPleasant;
					break;
				case AIMoodMessage.AppeasingToFriendly:
					initiatorId = Enum.ReactionTrigger_AppeasingFriendly;
					break;
				case AIMoodMessage.SuspiciousToAggressive:
					initiatorId = Enum.ReactionTrigger_SuspiciousAggressive;
					break;
				case AIMoodMessage.BoundToFriendly:
					initiatorId = Enum.ReactionTrigger_BoundFriendly;
					break;
				case AIMoodMessage.BoundToPleasant:
					initiatorId = Enum.ReactionTrigger_BoundPleasant;
					break;
				case AIMoodMessage.BoundToAppeasing:
					initiatorId = Enum.ReactionTrigger_BoundAppeasing;
					break;
				case AIMoodMessage.SuperiorToPleasant:
					initiatorId = Enum.ReactionTrigger_SuperiorPleasant;
					break;
				case AIMoodMessage.SuperiorToAggessive:
					initiatorId = Enum.ReactionTrigger_SuperiorAggressive;
					break;
				case AIMoodMessage.SuperiorToHatefilled:
					initiatorId = Enum.ReactionTrigger_SuperiorHatefilled;
					break;
				case AIMoodMessage.SuperiorToFriendly:
					initiatorId = Enum.ReactionTrigger_SuperiorFriendly;
					break;
				case AIMoodMessage.SuperiorToHesitant:
					initiatorId = Enum.ReactionTrigger_SuperiorHesitant;
					break;
				case AIMoodMessage.SuperiorToVexed:
					initiatorId = Enum.ReactionTrigger_SuperiorVexed;
					break;
				case AIMoodMessage.PositiveToHatefilled:
					initiatorId = Enum.ReactionTrigger_PositiveHatefilled;
					break;
				case AIMoodMessage.PositiveToAggressive:
					initiatorId = Enum.ReactionTrigger_PositiveAggressive;
					break;
				case AIMoodMessage.PositiveToSuspicious:
					initiatorId = Enum.ReactionTrigger_PositiveSuspicious;
					break;
				case AIMoodMessage.PositiveToNeedy:
					initiatorId = Enum.ReactionTrigger_PositiveNeedy;
					break;
				case AIMoodMessage.PositiveToVexed:
					initiatorId = Enum.ReactionTrigger_PositiveVexed;
					break;
				case AIMoodMessage.PositiveToProtective:
					initiatorId = Enum.ReactionTrigger_PositiveProtective;
					break;
				case AIMoodMessage.PositiveToCondescending:
					initiatorId = Enum.ReactionTrigger_PositiveCondescending;
					break;
				case AIMoodMessage.PositiveToTyrannical:
					initiatorId = Enum.ReactionTrigger_PositiveTyrannical;
					break;
				case AIMoodMessage.PositiveToHesitant:
					initiatorId = Enum.ReactionTrigger_PositiveHesitant;
					break;
				case AIMoodMessage.NeutralToProtective:
					initiatorId = Enum.ReactionTrigger_NeutralProtective;
					break;
				case AIMoodMessage.NeutralToCondescending:
					initiatorId = Enum.ReactionTrigger_NeutralCondescending;
					break;
				case AIMoodMessage.NeutralToTyrannical:
					initiatorId = Enum.ReactionTrigger_NeutralTyrannical;
					break;
				case AIMoodMessage.NeutralToAggressive:
					initiatorId = Enum.ReactionTrigger_NeutralAggressive;
					break;
				case AIMoodMessage.NeutralToSuspicious:
					initiatorId = Enum.ReactionTrigger_NeutralSuspicious;
					break;
				case AIMoodMessage.NeutralToPleasant:
					initiatorId = Enum.ReactionTrigger_NeutralPleasant;
					break;
				case AIMoodMessage.NeedyToVexed:
					initiatorId = Enum.ReactionTrigger_NeedyVexed;
					break;
				case AIMoodMessage.NeedyToHesiant:
					initiatorId = Enum.ReactionTrigger_NeedyHesitant;
					break;
				case AIMoodMessage.HesiantToVexed:
					initiatorId = Enum.ReactionTrigger_HesitantVexed;
					break;
				case AIMoodMessage.CondescendingToTyranical:
					initiatorId = Enum.ReactionTrigger_CondescendingTyrannical;
					break;
				case AIMoodMessage.PleasantToAppeasing:
					initiatorId = Enum.ReactionTrigger_PleasantAppeasing;
					break;
				case AIMoodMessage.VexedToHesitant:
					initiatorId = Enum.ReactionTrigger_VexedHesitant;
					break;
				case AIMoodMessage.NeutralToHatefilled:
					initiatorId = Enum.ReactionTrigger_NeutralHatefilled;
					break;
				case AIMoodMessage.AggressiveToSullen:
					initiatorId = Enum.ReactionTrigger_AggressiveSullen;
					break;
				case AIMoodMessage.AggressiveToHatefilled:
					initiatorId = Enum.ReactionTrigger_AggressiveHatefilled;
					break;
				case AIMoodMessage.NegativeToHesitant:
					initiatorId = Enum.ReactionTrigger_NegativeHesitant;
					break;
				case AIMoodMessage.HatefilledToSullen:
					initiatorId = Enum.ReactionTrigger_HatefilledSullen;
					break;
				case AIMoodMessage.HatefilledToAggressive:
					initiatorId = Enum.ReactionTrigger_HatefilledAggressive;
					break;
				case AIMoodMessage.SullenToHatefilled:
					initiatorId = Enum.ReactionTrigger_SullenHatefilled;
					break;
				case AIMoodMessage.SullenToAggressive:
					initiatorId = Enum.ReactionTrigger_SullenAggressive;
					break;
				case AIMoodMessage.NegativeToProtective:
					initiatorId = Enum.ReactionTrigger_NegativeProtective;
					break;
				case AIMoodMessage.NegativeToCondescending:
					initiatorId = Enum.ReactionTrigger_NegativeCondescending;
					break;
				case AIMoodMessage.NegativeToTyrannical:
					initiatorId = Enum.ReactionTrigger_NegativeTyrannical;
					break;
				case AIMoodMessage.NeutralToSullen:
					initiatorId = Enum.ReactionTrigger_NeutralSullen;
					break;
				case AIMoodMessage.NegativeToVexed:
					initiatorId = Enum.ReactionTrigger_NegativeVexed;
					break;
				case AIMoodMessage.NeutralToNeedy:
					initiatorId = Enum.ReactionTrigger_NeutralNeedy;
					break;
				case AIMoodMessage.VexedToNeedy:
					initiatorId = Enum.ReactionTrigger_VexedNeedy;
					break;
				case AIMoodMessage.SuspiciousToHatefilled:
					initiatorId = Enum.ReactionTrigger_SuspiciousHatefilled;
					break;
				case AIMoodMessage.NeutralToFriendly:
					initiatorId = Enum.ReactionTrigger_NeutralFriendly;
					break;
				case AIMoodMessage.PositiveToSullen:
					initiatorId = Enum.ReactionTrigger_PositiveSullen;
					break;
				case AIMoodMessage.NegativeToPleasant:
					initiatorId = Enum.ReactionTrigger_NegativePleasant;
					break;
				case AIMoodMessage.AppeasingToBound:
					initiatorId = Enum.ReactionTrigger_AppeasingBound;
					break;
				case AIMoodMessage.ProtectiveToCondescending:
					initiatorId = Enum.ReactionTrigger_ProtectiveCondescending;
					break;
				case AIMoodMessage.SuspiciousToSullen:
					initiatorId = Enum.ReactionTrigger_SuspiciousSullen;
					break;
				case AIMoodMessage.AggressiveToSuspicious:
					initiatorId = Enum.ReactionTrigger_AggressiveSuspicious;
					break;
				case AIMoodMessage.PositiveToNegative:
					initiatorId = Enum.ReactionTrigger_PositiveNegative;
					break;
				case AIMoodMessage.PositiveToSuperior:
					initiatorId = Enum.ReactionTrigger_PositiveSuperior;
					break;
				case AIMoodMessage.NeutralToPositive:
					initiatorId = Enum.ReactionTrigger_NeutralPositive;
					break;
				case AIMoodMessage.NeutralToNegative:
					initiatorId = Enum.ReactionTrigger_NeutralNegative;
					break;
				case AIMoodMessage.NeutralToSuperior:
					initiatorId = Enum.ReactionTrigger_NeutralSuperior;
					break;
				case AIMoodMessage.NegativeToPositive:
					initiatorId = Enum.ReactionTrigger_NegativePositive;
					break;
				case AIMoodMessage.NegativeToSuperior:
					initiatorId = Enum.ReactionTrigger_NegativeSuperior;
					break;
				case AIMoodMessage.SuperiorToPositive:
					initiatorId = Enum.ReactionTrigger_SuperiorPositive;
					break;
				case AIMoodMessage.SuperiorToNegative:
					initiatorId = Enum.ReactionTrigger_SuperiorNegative;
					break;
				case AIMoodMessage.ProtetectiveToTyrannical:
					initiatorId = Enum.ReactionTrigger_ProtectiveTyrannical;
					break;
				case AIMoodMessage.InferiorToPleasant:
					initiatorId = Enum.ReactionTrigger_InferiorPleasant;
					break;
				case AIMoodMessage.InferiorToHesitant:
					initiatorId = Enum.ReactionTrigger_InferiorHesitant;
					break;
				case AIMoodMessage.InferiorToAggressive:
					initiatorId = Enum.ReactionTrigger_InferiorAggressive;
					break;
				case AIMoodMessage.InferiorToHatefilled:
					initiatorId = Enum.ReactionTrigger_InferiorHateFilled;
					break;
				case AIMoodMessage.InferiorToSullen:
					initiatorId = Enum.ReactionTrigger_InferiorSullen;
					break;
				case AIMoodMessage.ReverentialToAfraid:
					initiatorId = Enum.ReactionTrigger_ReverentialAfraid;
					break;
				case AIMoodMessage.InferiorToFriendly:
					initiatorId = Enum.ReactionTrigger_InferiorFriendly;
					break;
				case AIMoodMessage.AfraidToReverential:
					initiatorId = Enum.ReactionTrigger_AfraidReverential;
					break;
				case AIMoodMessage.PositiveToReverential:
					initiatorId = Enum.ReactionTrigger_PositiveReverential;
					break;
				case AIMoodMessage.PositiveToAfraid:
					initiatorId = Enum.ReactionTrigger_PositiveAfraid;
					break;
				case AIMoodMessage.PositiveToJealous:
					initiatorId = Enum.ReactionTrigger_PositiveJealous;
					break;
				case AIMoodMessage.NeutralToReverential:
					initiatorId = Enum.ReactionTrigger_NeutralReverential;
					break;
				case AIMoodMessage.NeutralToAfraid:
					initiatorId = Enum.ReactionTrigger_NeutralAfraid;
					break;
				case AIMoodMessage.NeutralToJealous:
					initiatorId = Enum.ReactionTrigger_NeutralJealous;
					break;
				case AIMoodMessage.NegativeToReverential:
					initiatorId = Enum.ReactionTrigger_NegativeReverential;
					break;
				case AIMoodMessage.NegativeToAfraid:
					initiatorId = Enum.ReactionTrigger_NegativeAfraid;
					break;
				case AIMoodMessage.NegativeToJealous:
					initiatorId = Enum.ReactionTrigger_NegativeJealous;
					break;
				case AIMoodMessage.NeutralToInferior:
					initiatorId = Enum.ReactionTrigger_NeutralInferior;
					break;
				case AIMoodMessage.PositiveToInferior:
					initiatorId = Enum.ReactionTrigger_PositiveInferior;
					break;
				case AIMoodMessage.NegativeToInferior:
					initiatorId = Enum.ReactionTrigger_NegativeInferior;
					break;
				case AIMoodMessage.InferiorToNeutral:
					initiatorId = Enum.ReactionTrigger_InferiorNeutral;
					break;
				case AIMoodMessage.InferiorToPositive:
					initiatorId = Enum.ReactionTrigger_InferiorPositive;
					break;
				case AIMoodMessage.InferiorToNegative:
					initiatorId = Enum.ReactionTrigger_InferiorNegative;
					break;
				// The four Unknown_ messages are listed so that they explicitly yield None, which
				// is also what any unlisted message produces.
				case AIMoodMessage.Unknown_Avoiding:
				case AIMoodMessage.Unknown_Hostile:
				case AIMoodMessage.Unknown_Neutral:
				case AIMoodMessage.Unknown_Peaceful:
					initiatorId = Enum.ReactionTrigger_None;
					break;
				}
			}
		}
	}
}
