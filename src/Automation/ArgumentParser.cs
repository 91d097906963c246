/*
 * Reads named options from a command-line style list of tokens, which by default is the process's
 * own arguments from Environment.GetCommandLineArgs. FindCommand returns the token after
 * "-option". FindArguments collects the key=value tokens that follow "-optionArguments" into a
 * dictionary. ParseArgument and ParseArgumentAsList then convert entries of that dictionary to
 * typed values with Convert.ChangeType.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyrotor.Mercury.Automation
{
    public class ArgumentParser
    {
        public string FindCommand(string commandOption)
        {
            return FindCommand(commandOption, Environment.GetCommandLineArgs());
        }

        public string FindCommand(string commandOption, IList<string> rawArguments)
        {
            // The match is exact and case-sensitive, and the first occurrence wins. FindArguments,
            // by contrast, compares both sides lower-cased.
            var index = rawArguments.IndexOf("-" + commandOption);
            if (index == -1)
            {
                return null;
            }

            // The value is simply the next token, whatever it holds, so "-run -x" yields "-x".
            // ElementAtOrDefault gives null when the option is the last token.
            var value = rawArguments.ElementAtOrDefault(index + 1);
            if (value == null)
            {
                throw new ArgumentException($"Missing command name for option '{commandOption}'");
            }

            return value;
        }

        public Dictionary<string, string> FindArguments(string commandOption)
        {
            return FindArguments(commandOption, Environment.GetCommandLineArgs());
        }

        public Dictionary<string, string> FindArguments(string commandOption, IEnumerable<string> rawArguments)
        {
            var arguments = new Dictionary<string, string>();
            var currentOption = false;
            foreach (var argument in rawArguments)
            {
                if (argument.StartsWith("-"))
                {
                    // Every dash token resets the state. Plain tokens count only after a
                    // "-xArguments" token (in any casing), and the next dash token ends the run.
                    // For example, with "run", the tokens "-RunArguments a=1 b=2 -x c=3" give
                    // {a:1, b:2}.
                    currentOption = argument.ToLowerInvariant() == ("-" + commandOption + "Arguments").ToLowerInvariant();
                }
                else if (currentOption)
                {
                    // The split happens on every "=" and drops empty parts, so "a=b=c" (3 parts)
                    // and "a=" (1 part) are rejected. Dictionary.Add throws on a key that is
                    // repeated within the run.
                    var parts = argument.Split(new []{"="}, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length != 2)
                    {
                        throw new ArgumentException($"Invalid argument: '{argument}'");
                    }

                    arguments.Add(parts[0], parts[1]);
                }
            }

            return arguments;
        }

        public TValue ParseArgument<TValue>(Dictionary<string, string> arguments, string key, bool isRequired = false)
        {
            if (!arguments.ContainsKey(key))
            {
                if (!isRequired)
                {
                    return default;
                }

                throw new ArgumentException($"Missing argument: '{key}'");
            }

            // Convert.ChangeType uses the current culture, so "3" becomes int 3. An optional
            // missing key returns default(TValue), which is 0 or null.
            return (TValue)Convert.ChangeType(arguments[key], typeof(TValue));
        }

        public IList<TValue> ParseArgumentAsList<TValue>(Dictionary<string, string> arguments, string key, bool isRequired = false)
        {
            if (!arguments.ContainsKey(key))
            {
                if (!isRequired)
                {
                    return new List<TValue>();
                }

                throw new ArgumentException($"Missing argument: '{key}'");
            }

            // Items are comma-separated and empty ones are dropped, so "1,,2" read as int gives
            // [1, 2]. A missing optional key yields an empty list, never null.
            return arguments[key].Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).Select(value => (TValue) Convert.ChangeType(value, typeof(TValue))).ToList();
        }
    }
}
