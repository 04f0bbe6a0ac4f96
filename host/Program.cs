// Starts the game as the engine would, then reads typed commands from standard input, one a line,
// until "quit" or the end of the input.
// Options: --save DIR (default ./save), --seed N, --debug, --gpu NAME.
using System;
using System.IO;
using StandIn;

public static class Program
{
    public static int Main(string[] args)
    {
        string save = "save";
        int? seed = null;
        bool debug = false;
        string gpu = null;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--save": save = args[++i]; break;
                case "--seed": seed = int.Parse(args[++i]); break;
                case "--debug": debug = true; break;
                case "--gpu": gpu = args[++i]; break;
                default:
                    Console.Error.WriteLine("usage: host [--save DIR] [--seed N] [--debug] [--gpu NAME]");
                    return 2;
            }
        }
        GameHost host = new GameHost(Path.GetFullPath(save), seed, debug, gpu);
        EngineHost.Log = Console.WriteLine;
        host.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!host.Execute(line))
            {
                return 0;
            }
        }
        // The end of the input closes the game as quitting does.
        host.Quit();
        return 0;
    }
}
