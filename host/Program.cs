// The start: plays Unity's part. It registers the scene builders, loads scene 0, runs frames and
// reads one command a line from standard input, or from the file named as the first argument.
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] pArgs)
    {
        TextReader lInput = pArgs.Length > 0 ? new StreamReader(pArgs[0]) : Console.In;
        Commands lCommands = new Commands(Console.Out);
        lCommands.Boot();
        string lLine;
        while ((lLine = lInput.ReadLine()) != null)
        {
            if (!lCommands.Run(lLine))
            {
                return 0;
            }
        }
        lCommands.Run("quit");
        return 0;
    }
}
