/*
 * Orders items by a stack of comparison rules, each kept under an integer id, and falls back on
 * the items' own CompareTo when every rule returns zero. PushRule puts a rule in front, so the
 * latest push is the main key and older rules only break its ties. The sorting is reached through
 * the explicit IComparer implementation.
 */
using Cyrotor.UI;
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.UI
{
  public class MultiSorter<TItem> : IComparer<TItem> where TItem : IComparable<TItem>
  {
    public struct Rule
    {
      public int Id;
      public bool AscendingOrder;
      public Func<TItem, TItem, int> Compare;
    }

    private Mercury.ListOfStruct<Rule> rules = new Mercury.ListOfStruct<Rule>();

    public bool TryGetOrder(int id, out bool ascendingOrder)
    {
      int ruleIndex = IndexOfRule(id);
      if (ruleIndex < 0)
      {
        ascendingOrder = false;
        return false;
      }

      ascendingOrder = rules.Data[ruleIndex].AscendingOrder;
      return true;
    }

    /// <summary>
    /// Pushing an id that is already present removes the old rule first, so each id appears once
    /// and moves to the front with its new order and comparer. Example: push 1, push 2, then push 1
    /// again leaves rule 1 ahead of rule 2.
    /// </summary>
    public void PushRule(int id, bool ascendingOrder, Func<TItem, TItem, int> compare)
    {
      int ruleIndex = IndexOfRule(id);
      if (ruleIndex >= 0)
      {
        rules.RemoveAt(ruleIndex);
      }

      Rule newRule = new Rule
      {
        Id = id,
        AscendingOrder = ascendingOrder,
        Compare = compare,
      };
      rules.Insert(0, ref newRule);
    }

    public void ClearRules()
    {
      rules.Clear();
    }

    int IComparer<TItem>.Compare(TItem lhs, TItem rhs)
    {
      for (int index = rules.Length, ruleIndex = 0; ruleIndex < index; ++ruleIndex)
      {
        ref var rule = ref rules.Data[ruleIndex];

        // A descending rule flips the sign of its comparer's result: a comparer returning 3 yields
        // -3.
        int compare = rule.Compare(lhs, rhs) * (rule.AscendingOrder ? 1 : -1);
        if (compare != 0)
        {
          return compare;
        }
      }

      // Reached only when there are no rules or all of them tie.
      return lhs.CompareTo(rhs);
    }

    private int IndexOfRule(int id)
    {
      for (int index = rules.Length, ruleIndex = 0; ruleIndex < index; ++ruleIndex)
      {
        if (rules.Data[ruleIndex].Id == id)
        {
          return ruleIndex;
        }
      }

      return -1;
    }
  }
}
