/*
 * Holds a chat command's name and help text, and pairs a command with the function that runs it
 * and an alias flag. Both types reject a null or empty name.
 */
using System;

namespace Cyrotor.Mercury.Session
{
  public struct Command
  {
    public string Help;
    public string Name;

    public Command(string name)
    {
      if (string.IsNullOrEmpty(name))
        throw new ArgumentException("name");

      this.Name = name;
      this.Help = string.Empty;
    }

    public Command(string name, string help)
    {
      if (string.IsNullOrEmpty(name))
        throw new ArgumentException("name");

      this.Name = name;
      this.Help = help;
    }
  }

  public class CommandDescriptor
  {
    public bool Alias { get; set; }

    public Command Command { get; private set; }

    public Func<string, CommandManager.Result> Function { get; private set; }

    public CommandDescriptor(
      Command command,
      Func<string, CommandManager.Result> function)
    {
      // Checked again here because a default Command struct, made without either constructor, has
      // a null Name.
      if (string.IsNullOrEmpty(command.Name))
        throw new ArgumentException("command.Name");

      if (function == null)
        throw new ArgumentNullException(nameof (function));

      this.Command = command;
      this.Function = function;
    }

    public CommandDescriptor(
      Command command,
      Func<string, CommandManager.Result> function,
      bool alias)
      : this(command, function)
    {
      this.Alias = alias;
    }
  }
}
