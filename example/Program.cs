// The start: `dotnet run --project example [--development]`, then typed commands (README.md).
using System;
using System.Linq;

public static class Program
{
    public static void Main(string[] args)
    {
        Scene.DevBuild = args.Contains("--development");
        Game.Start();
        string line;
        while ((line = Console.ReadLine()) != null && Game.Command(line))
        {
        }
    }
}
