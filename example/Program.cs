using System;

// The host: builds a table in code as a scene would hold it, runs the frame loop and turns typed
// commands into a player's clicks and key presses.
public static class Program
{
    public static int Main(string[] args)
    {
        switch (args.Length > 0 ? args[0] : "")
        {
            case "blackjack": BlackjackExample.Run(); return 0;
            case "slots": SlotsExample.Run(); return 0;
            default:
                Console.WriteLine("usage: dotnet run --project example -- blackjack|slots");
                return 1;
        }
    }
}
