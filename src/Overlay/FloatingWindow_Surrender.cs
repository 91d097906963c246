/*
 * Draws the surrender panel as a Unity IMGUI window, listing each surrender proposition from a
 * shared snapshot, with toggles for demands, territories and submission. A toggle never writes to
 * the proposition; a change is posted as an order through SandboxManager, so each row shows the
 * snapshot's value until the snapshot itself changes. OnDrawWindowClientArea starts the snapshot
 * if needed and walks its proposition pool, and Display totals the war score spent and calls one
 * helper per section. Most helpers save GUI.enabled, narrow it for their rows and restore it, so
 * the proposition's pending check carries into them. The scroll position and the failure-display
 * toggle are fields kept across frames.
 */
using Cyrotor;
using Cyrotor.Framework.Overlay;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Session;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay;

public class FloatingWindow_Surrender : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
{
    /// <summary>
    /// Fed back into BeginScrollView every frame, because IMGUI keeps no scroll state of its own.
    /// </summary>
    private Vector2 scrollPosition = Vector2.zero;

    /// <summary>
    /// One field shared by all propositions, so ticking the failures toggle under one proposition
    /// shows failures under every proposition.
    /// </summary>
    private bool displayWrongTerritories = false;
    
    protected override void OnBecomeVisible()
    {
        base.OnBecomeVisible();
    }

    protected override void OnDrawWindowClientArea(int instanceId)
    {
        GUI.color = Color.white;
        GUI.backgroundColor = Color.white;
        using (new GUILayout.VerticalScope("Widget.ClientArea", GUILayout.ExpandWidth(expand: true)))
        {
            // Nothing is drawn inside the outer area until the snapshot exists.
            if (Snapshots.DiplomaticSurrenderSnapshot != null)
            {
                using (new GUILayout.VerticalScope("Widget.ClientArea", GUILayout.Height(500f), GUILayout.Width(600f)))
                {
                    // Must stay paired with EndScrollView below, or the layout groups are left
                    // unbalanced.
                    scrollPosition = GUILayout.BeginScrollView(scrollPosition);
                    if (!Snapshots.DiplomaticSurrenderSnapshot.Enabled)
                    {
                        // The snapshot is started from the draw call itself, the first time the
                        // window draws while it is not enabled.
                        Snapshots.DiplomaticSurrenderSnapshot.Start();
                    }

                    SurrenderProposition[] data = Snapshots.DiplomaticSurrenderSnapshot.PresentationData.SurrenderProposition.Data;
                    for (int i = 0; i < data.Length; i++)
                    {
                        // Taken by ref so the helpers read the pooled struct in place rather than
                        // a copy.
                        ref SurrenderProposition proposition = ref data[i];
                        // A negative PoolAllocationIndex marks an unused pool slot, which is
                        // skipped.
                        if (proposition.PoolAllocationIndex >= 0)
                        {
                            // Any proposition that is no longer pending is drawn greyed out; the
                            // helpers combine this with their own conditions.
                            GUI.enabled = proposition.CurrentPropositionStatus == TreatyStatus.Pending;
                            Display(ref proposition);
                            GUI.enabled = true;
                        }
                            
                    }

                    GUILayout.EndScrollView();
                }
            }
        }
    }

    private void Display(ref SurrenderProposition surrenderProposition)
    {
        using (new GUILayout.VerticalScope())
        {
            GUILayout.Label($"{surrenderProposition.LoserEmpire} is surrendering to {surrenderProposition.WinnerEmpire}");
            // Sums every included part of the offer. Example: demands 20, territories 15 and 3
            // retributions at 5 each give 50 before submission.
            FixedPoint spentWarScore = (FixedPoint)0;
            spentWarScore += surrenderProposition.IncludedDemandCost;
            spentWarScore += surrenderProposition.IncludedTerritoriesCost;
            spentWarScore += surrenderProposition.MoneyRetribution.NumberOfRetribution * surrenderProposition.MoneyRetribution.WarMoralCostPerRetribution;
            // Submission adds its cost only when included; otherwise it adds zero.
            spentWarScore += ((!surrenderProposition.SubmissionDemand.Included) ? ((FixedPoint)0) : surrenderProposition.SubmissionDemand.WarCost);
            GUILayout.Label($"WarScore = {spentWarScore}/{surrenderProposition.WinnerWarScore}");

            int numberOfDemands;
            int numberOfIncludedDemands;
            CountDemands(ref surrenderProposition, out numberOfDemands, out numberOfIncludedDemands);
            FixedPoint includedDemandCost = surrenderProposition.IncludedDemandCost;
            FixedPoint overallDemandCost = surrenderProposition.OverralDemandCost;
            GUILayout.Label($"{numberOfIncludedDemands}/{numberOfDemands} demands included. {includedDemandCost}/{overallDemandCost} war points");
            DisplayDemands(ref surrenderProposition);
            
            GUILayout.Label($"Territories for {surrenderProposition.IncludedTerritoriesCost} war score for now");
            DisplayTerritories(ref surrenderProposition);
            
            int numberOfRetribution = surrenderProposition.MoneyRetribution.NumberOfRetribution;
            FixedPoint moneyGain = surrenderProposition.MoneyRetribution.MoneyGainPerRetribution;
            FixedPoint warMoralCost = surrenderProposition.MoneyRetribution.WarMoralCostPerRetribution;
            GUILayout.Label($"{numberOfRetribution} Money asked. Gain={numberOfRetribution * moneyGain}. WarScore={numberOfRetribution * warMoralCost}");
            DisplayMoneyRetribution(ref surrenderProposition);
            
            DisplaySubmission(ref surrenderProposition);

        }
    }

    /// <summary>
    /// Counts only slots with a non-negative DemandIndex; a slot with a negative index is an absent
    /// demand and counts toward neither total.
    /// </summary>
    private void CountDemands(ref SurrenderProposition surrenderProposition, out int numberOfDemand, out int includedDemands)
    {
        numberOfDemand = 0;
        includedDemands = 0;
        for (int i = 0; i < surrenderProposition.IncludedDemands.Length; i++)
        {
            ref SurrenderDemandInfo surrenderDemandInfo = ref surrenderProposition.IncludedDemands[i];
            if (surrenderDemandInfo.DemandIndex >= 0)
            {
                numberOfDemand += 1;
                if (surrenderDemandInfo.Included)
                {
                    includedDemands += 1;
                }
            }

        }
    }
    
    private void DisplayDemands(ref SurrenderProposition surrenderProposition)
    {
        bool wasGuiEnabled = GUI.enabled;
        // Demands can be edited only when the overall demand cost reaches the winner's war score.
        // Example: overall cost 30 against war score 50 greys demands out and leaves territories
        // editable.
        bool demandsEditable = wasGuiEnabled && surrenderProposition.OverralDemandCost >= surrenderProposition.WinnerWarScore;
        GUI.enabled = demandsEditable;
        
        for (int i = 0; i < surrenderProposition.IncludedDemands.Length; i++)
        {
            ref SurrenderDemandInfo surrenderDemandInfo = ref surrenderProposition.IncludedDemands[i];
            using (new GUILayout.HorizontalScope())
            {
                if (surrenderDemandInfo.DemandIndex < 0)
                {
                    GUI.enabled = false;
                    // The array position is cast to the grievance type, so slot i always stands
                    // for grievance type i.
                    GUILayout.Toggle(value: false, $"No {(DiplomaticGrievanceType)i} demand");
                    // Re-applies the section's state after the greyed row so the next row is not
                    // left disabled.
                    GUI.enabled = demandsEditable;
                }
                else
                {
                    bool isIncluded = GUILayout.Toggle(surrenderDemandInfo.Included, $"{(DiplomaticGrievanceType)i} demand. Cost={surrenderDemandInfo.WarCostPerGrievance * surrenderDemandInfo.NumberOfGrievances}. NumberOfGrievance={surrenderDemandInfo.NumberOfGrievances}");
                    // IMGUI returns the clicked value; only a change posts an order, issued by the
                    // loser toward the winner.
                    if (surrenderDemandInfo.Included != isIncluded)
                    {
                        SandboxManager.PostOrder(new OrderChangeSurrenderDemandState
                        {
                            GrievanceType = (DiplomaticGrievanceType)i,
                            Included = isIncluded,
                            OtherEmpireIndex = surrenderProposition.WinnerEmpire
                        }, surrenderProposition.LoserEmpire);
                    }
                }
            }
        }
        GUI.enabled = wasGuiEnabled;
    }
    
    private void DisplayTerritories(ref SurrenderProposition surrenderProposition)
    {
        bool wasGuiEnabled = GUI.enabled;
        // The opposite test to the demands section, so at most one of the two sections is editable
        // at a time.
        bool territoriesEditable = wasGuiEnabled && surrenderProposition.OverralDemandCost < surrenderProposition.WinnerWarScore;
        GUI.enabled = territoriesEditable;
        for (int i = 0; i < surrenderProposition.SurrenderTerritories.Length; i++)
        {
            ref SurrenderTerritoryInfo surrenderTerritoryInfo = ref surrenderProposition.SurrenderTerritories[i];
            using (new GUILayout.HorizontalScope())
            {
                // Territories already lost or moved out get no toggle row; the using still closes
                // the empty horizontal group on continue.
                if (surrenderTerritoryInfo.FailureFlags.HasFlag(SurrenderTerritoryFailureFlags.AlreadyLost) || surrenderTerritoryInfo.FailureFlags.HasFlag(SurrenderTerritoryFailureFlags.MovedOut))
                {
                    continue;
                }
                
                // Any other failure flag, or a territory with no connectivity, still gets a row,
                // but greyed out.
                if (surrenderTerritoryInfo.FailureFlags != SurrenderTerritoryFailureFlags.None)
                {
                    GUI.enabled = false;
                }
                
                if (surrenderTerritoryInfo.Connectivity == SurrenderTerritoryConnectivity.None)
                {
                    GUI.enabled = false;
                }

                bool isIncluded = GUILayout.Toggle(surrenderTerritoryInfo.Included, $"Territory {i}. Cost={surrenderTerritoryInfo.WarCost}. FailureFlag={surrenderTerritoryInfo.FailureFlags}, Connectivity={surrenderTerritoryInfo.Connectivity}");
                if (surrenderTerritoryInfo.Included != isIncluded)
                {
                    SandboxManager.PostOrder(new OrderChangeSurrenderTerritoryState
                    {
                        TerritoryIndex = i,
                        Included = isIncluded,
                        OtherEmpireIndex = surrenderProposition.WinnerEmpire
                    }, surrenderProposition.LoserEmpire);
                }
                
                // Reset per row so one greyed territory does not disable the rows after it.
                GUI.enabled = territoriesEditable;
            }
        }

        // Turned on unconditionally, so the failures toggle below can be clicked even when the
        // proposition is not pending.
        GUI.enabled = true;
        displayWrongTerritories = GUILayout.Toggle(displayWrongTerritories, "Display territories with failures?");
        if (displayWrongTerritories)
        {
            for (int i = 0; i < surrenderProposition.SurrenderTerritories.Length; i++)
            {
                ref SurrenderTerritoryInfo surrenderTerritoryInfo = ref surrenderProposition.SurrenderTerritories[i];
                using (new GUILayout.HorizontalScope())
                {
                    // This second pass lists every territory with any failure flag, including the
                    // lost and moved-out ones hidden above.
                    if (surrenderTerritoryInfo.FailureFlags == SurrenderTerritoryFailureFlags.None)
                    {
                        continue;
                    }
                
                    using (new GUILayout.HorizontalScope())
                    {
                        GUILayout.Space(20);
                        GUILayout.Label($"Territory {i} is not available: {surrenderTerritoryInfo.FailureFlags}");
                    }
                    
                }
            }
        }
        
        
        // Restores the caller's state, undoing the forced enable above.
        GUI.enabled = wasGuiEnabled;
    }
    
    private void DisplayMoneyRetribution(ref SurrenderProposition surrenderProposition)
    {
        using (new GUILayout.HorizontalScope())
        {
            // Both totals scale with the retribution count. Example: 4 retributions gaining 10
            // money and costing 2 each show Money=40 and WarCost=8.
            FixedPoint moneyGained = surrenderProposition.MoneyRetribution.NumberOfRetribution * surrenderProposition.MoneyRetribution.MoneyGainPerRetribution;
            FixedPoint moralCost = surrenderProposition.MoneyRetribution.NumberOfRetribution * surrenderProposition.MoneyRetribution.WarMoralCostPerRetribution;
            GUILayout.Toggle(surrenderProposition.MoneyRetribution.IsIncluded, $"Include money retribution (Money={moneyGained}, WarCost={moralCost})");
        }
    }
    
    private void DisplaySubmission(ref SurrenderProposition surrenderProposition)
    {
        // Read through a readonly ref so the submission struct is neither copied nor changed.
        ref readonly SurrenderSubmissionDemand submissionDemand = ref surrenderProposition.SubmissionDemand;
        bool wasGuiEnabled = GUI.enabled;
        // Any submission failure only narrows the inherited state; it never re-enables a greyed
        // proposition.
        if (submissionDemand.FailureFlags != SurrenderSubmissionFailureFlags.None)
        {
            GUI.enabled = false;
        }
        
        bool isIncluded = GUILayout.Toggle(submissionDemand.Included, $"Submission. Cost={submissionDemand.WarCost}. FailureFlag={submissionDemand.FailureFlags}s");
        if (submissionDemand.Included != isIncluded)
        {
            // Posted like the other toggles, with the loser as issuer and the winner as the other
            // empire.
            SandboxManager.PostOrder(new OrderChangeSurrenderSubmissionState
            {
                Included = isIncluded,
                OtherEmpireIndex = surrenderProposition.WinnerEmpire
            }, surrenderProposition.LoserEmpire);
        }
        GUI.enabled = wasGuiEnabled;
    }
}
