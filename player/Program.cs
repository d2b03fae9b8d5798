// The player's start: reads commands from standard input, one a line, and runs them in a Session.
using System;
using System.IO;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The player data goes to a "playerdata" folder under the working directory unless
            // "--data DIR" names another.
            string dataDir = Path.Combine(Directory.GetCurrentDirectory(), "playerdata");
            for (int i = 0; i < args.Length; i++)
            {
                // Any other argument, or a trailing "--data" with no value after it, prints the
                // usage line and ends with exit code 2 before any session starts.
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    dataDir = args[++i];
                }
                else
                {
                    Console.Error.WriteLine("usage: Player [--data DIR]");
                    return 2;
                }
            }
            Session session = new Session(dataDir, Console.Out);
            string line;
            // Reading stops at the end of input or as soon as a command, or the game itself, has
            // set Quit.
            while (!session.Quit && (line = Console.ReadLine()) != null)
            {
                session.Run(line);
                // The output is flushed after each command, so a process reading it gets each
                // reply before it sends the next line.
                Console.Out.Flush();
            }
            return 0;
        }
    }
}
