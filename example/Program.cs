// The program's start: example [SCENE] reads commands from standard input (see README) and runs
// the game's frames, with the session client pointed at this machine's server unless GAME_SERVER says otherwise.
using System;
using System.Collections.Concurrent;
using System.Threading;

public static class Program
{
    public static void Main(string[] args)
    {
        if (Environment.GetEnvironmentVariable("GAME_SERVER") == null)
            Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:53195");
        var host = new Host(Console.Out);
        host.Load(args.Length > 0 ? string.Join(" ", args) : "LoginUP");
        host.Frame(); // builds the first scene before any command looks for its objects

        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        while (!commands.IsCompleted)
        {
            if (commands.TryTake(out string command) && !host.Execute(command)) break;
            host.Frame();
        }
        Environment.Exit(0);
    }
}
