// Stand-in for CommandTerminal: a command shell fed whole lines by the host, its log printed to stdout.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CommandTerminal
{
    [AttributeUsage(AttributeTargets.Method)]
    public class RegisterCommandAttribute : Attribute
    {
        public string Help;
        public int MinArgCount;
        public int MaxArgCount = -1;
    }

    public struct CommandArg
    {
        public string String;
    }

    public class CommandShell
    {
        readonly Dictionary<string, Action<CommandArg[]>> commands = new(StringComparer.OrdinalIgnoreCase);

        public void AddCommand(string name, Action<CommandArg[]> proc) => commands[name] = proc;

        public void RunCommand(string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string name = words.FirstOrDefault() ?? "";
            if (!commands.TryGetValue(name, out var proc))
            {
                Terminal.Log("Command " + name + " could not be found");
                return;
            }
            var args = words.Skip(1).Select(w => new CommandArg { String = w }).ToArray();
            var info = proc.Method.GetCustomAttribute<RegisterCommandAttribute>();
            if (info != null && (args.Length < info.MinArgCount || info.MaxArgCount >= 0 && args.Length > info.MaxArgCount))
            {
                Terminal.Log(name + " takes " + info.MinArgCount + " to " + info.MaxArgCount + " arguments, not " + args.Length);
                return;
            }
            proc(args);
        }
    }

    public static class Terminal
    {
        public static CommandShell Shell { get; } = new();

        /// <summary>
        /// Messages go straight to standard output here, whereas CommandTerminal keeps them in a
        /// log buffer shown in its in-game window.
        /// </summary>
        public static void Log(string message) => Console.WriteLine(message);
    }
}
