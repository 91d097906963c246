/*
 * Turns a stored RPN formula definition, looked up by key, into a readable infix string and saves
 * it as a translation value under a generated "%RPN_" key. GetRpnFromKey loads two databases on
 * first use, then GetPostfixFormula walks the definition's operation list into token form,
 * swapping property and variable names for their localized text when a mapper exists.
 * PostfixToInfix rebuilds the expression with a stack and adds parentheses from the operator
 * table. The two database fields are static state shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Simulation;
using Cyrotor.Framework.Simulation.Rpn;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;

namespace Cyrotor.Mercury.Wiki.Helpers
{
    public static class RpnHelper
    {
        /// <summary>
        /// Its string values must match keys in the operators table below, because PostfixToInfix
        /// treats any token missing from that table as an operand.
        /// </summary>
        public static IReadOnlyDictionary<Operation, string> OperatorsMap = new Dictionary<Operation, string>
        {
            { Operation.Add, "+" },
            { Operation.Subtract, "-" },
            { Operation.Divide, "/" },
            { Operation.Multiply, "*" },
            { Operation.Power, "^" },
            { Operation.Maximum, "Max" },
            { Operation.Minimum, "Min" },
        };


        /// <summary>
        /// Only tokens listed here are popped as binary operators in PostfixToInfix, and the
        /// Precedence they carry decides where parentheses appear.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, RpnOperator> operators =
            new Dictionary<string, RpnOperator>()
            {
                { "+", new RpnOperator("+", 2, false, false) },
                { "-", new RpnOperator("-", 2, false, false) },
                { "/", new RpnOperator("/", 2, false, false) },
                { "*", new RpnOperator("*", 2, false, false) },
                { "^", new RpnOperator("^", 3, true, false) },
                { "Max", new RpnOperator("Max", 3, false, true) },
                { "Min", new RpnOperator("Min", 3, false, true) },
            };

        /// <summary>
        /// Stays null until the first GetRpnFromKey call fills it.
        /// </summary>
        private static IDatabase<RpnDefinition> rpnDatabase;

        private static IDatabase<PropertyMapper> propertyMappersDatabase;

        public static string GetRpnFromKey(StaticString rpnKey)
        {
            // Both databases are loaded together but only rpnDatabase is checked, so
            // propertyMappersDatabase counts as ready once rpnDatabase is set.
            if (rpnDatabase == null)
            {
                rpnDatabase = Databases.GetDatabase<RpnDefinition>(false);
                propertyMappersDatabase = Databases.GetDatabase<PropertyMapper>(false);
            }

            string key = $"%RPN_{rpnKey}";

            // The translation saved when the key is empty or has no definition.
            string value = "0";

            // An empty key gets the fixed "%RPN_NONE" key instead of a "%RPN_" key with an empty
            // suffix.
            if (rpnKey == StaticString.Empty)
            {
                key = "%RPN_NONE";
                UIMappersHelper.SaveTranslationValue(key, value);
                return key;
            }

            RpnDefinition rpnDefinition = rpnDatabase.GetValue(rpnKey, null);
            if (rpnDefinition == null)
            {
                UIMappersHelper.SaveTranslationValue(key, value);
                return key;
            }

            // On success the "0" fallback is replaced by the rendered formula.
            value = PostfixToInfix(GetPostfixFormula(rpnDefinition));
            
            UIMappersHelper.SaveTranslationValue(key, value);

            return key;
        }

        private static List<RpnExpression> GetPostfixFormula(RpnDefinition rpn)
        {
            // Each push operation takes the next entry from its own stack, so each stack must list
            // its entries in the order the operations consume them.
            int constantIndex = 0;
            int effectPropertyIndex = 0;
            int variableIndex = 0;
            List<RpnExpression> postfix = new List<RpnExpression>();

            // A formula with no operations is shown as just its first constant.
            if (rpn.RpnOperationStack.Length == 0 && rpn.ConstantStack.Length > 0)
            {
                postfix.Add(new RpnExpression(RemoveTrailingIfPossible(rpn.ConstantStack[constantIndex])));
                return postfix;
            }
            
            for (int i = 0; i < rpn.RpnOperationStack.Length; i++)
            {
                Operation operation = rpn.RpnOperationStack[i];

                if (operation == Operation.PushConstant)
                {
                    postfix.Add(new RpnExpression(RemoveTrailingIfPossible(rpn.ConstantStack[constantIndex])));
                    constantIndex++;
                    continue;
                }

                // All three operations are rendered the same way, as the property's name, so
                // clamping or maximum behaviour does not appear in the text.
                if (operation is Operation.PushEffectProperty or Operation.PushEffectPropertyClampMax
                    or Operation.AddEffectPropertyMaximum)
                {
                    string propertyName = rpn.PropertyLocalNameStack[effectPropertyIndex];
                    // When no mapper is found, the raw local name is shown as it is.
                    PropertyMapper property = propertyMappersDatabase.GetValue(new StaticString(rpn.PropertyLocalNameStack[effectPropertyIndex]), null);
                    if (property != null)
                    {
                        propertyName = UIMappersHelper.GetTranslationValue(property.Localization);
                    }

                    postfix.Add(new RpnExpression(propertyName));
                    effectPropertyIndex++;
                    continue;
                }
                
                if (operation == Operation.PushVariable)
                {
                    string variableValueKey = rpn.VariableNameStack[variableIndex];
                    // Variables are resolved through the same property-mapper database as effect
                    // properties.
                    PropertyMapper variable = propertyMappersDatabase.GetValue(new StaticString(rpn.VariableNameStack[variableIndex]), null);
                    if (variable != null)
                    {
                        variableValueKey = UIMappersHelper.GetTranslationValue(variable.Localization);
                    }

                    postfix.Add(new RpnExpression(variableValueKey));
                    variableIndex++;
                    continue;
                }

                if (OperatorsMap.TryGetValue(operation, out var op))
                {
                    postfix.Add(new RpnExpression(op));
                    continue;
                }

                // An unmapped operation is logged and dropped, so no token is added for it.
                Diagnostics.LogError($"New operator: {operation}");
            }

            return postfix;
        }

        private static string PostfixToInfix(List<RpnExpression> postfix)
        {
            if (postfix.Count == 0)
            {
                return string.Empty;
            }

            // A single token is returned without parentheses.
            if (postfix.Count == 1)
            {
                return postfix[0].Ex;
            }

            Stack<RpnExpression> stack = new Stack<RpnExpression>();

            foreach (RpnExpression expression in postfix)
            {
                RpnOperator rpnOperator = operators.FirstOrDefault(kv => kv.Key == expression.Ex).Value;
                if (rpnOperator != null)
                {
                    // Right is popped first because postfix pushes the left operand first: for "a
                    // b -" the pops give right = b and left = a, which builds "a - b".
                    RpnExpression right = stack.Pop();
                    RpnExpression left = stack.Pop();

                    int precedence = rpnOperator.Precedence;
                    
                    // A plain operand has no Op and gets Int32.MaxValue, so it is never wrapped in
                    // parentheses.
                    int leftPrecedence = left.Op?.Precedence ?? Int32.MaxValue;
                    int rightPrecedence = right.Op?.Precedence ?? Int32.MaxValue;


                    // Because the first test already uses <=, any compound operand whose operator
                    // precedence is at most the current one is wrapped. For example, "a b + c *"
                    // becomes "(a + b) * c" when both operators share a level.
                    bool leftClause = leftPrecedence <= precedence ||  (leftPrecedence == precedence && expression.Ex == "^");
                    bool rightClause = rightPrecedence <= precedence  ||  ( rightPrecedence == precedence && expression.Ex != "^");

                    if (leftClause)
                    {
                        // Changing left.Ex in place is harmless because the popped entries are not
                        // used again.
                        left.Ex = $"(" + left.Ex + ")";
                    }
                    if (rightClause)
                    {
                        right.Ex = $"(" + right.Ex + ")";
                    }

                    // The new node keeps rpnOperator so that its precedence is compared when it
                    // later becomes an operand.
                    stack.Push(new RpnExpression(left.Ex, right.Ex, rpnOperator));
                }
                else
                {
                    stack.Push(new RpnExpression(expression.Ex));
                }
            }

            // After a well-formed postfix list the stack holds one entry, the full expression.
            return stack.Peek().Ex;
        }

        /// <summary>
        /// Whole values print without a fraction through the int cast, so 3.0 shows as "3", while
        /// 2.5 keeps FixedPoint's own ToString text.
        /// </summary>
        private static string RemoveTrailingIfPossible(FixedPoint value)
        {
            string floatconverted = value.ToString();

            if (FixedPoint.Floor(value) == value)
            {
                floatconverted = ((int)value).ToString();
            }

            return floatconverted;
        }
    }
}
