using System;
using UnityEngine;

/// <summary>
/// Starts the game: builds the level and runs it, reading one command a line from standard input.
/// An optional first argument seeds Random.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length > 0)
        {
            UnityEngine.Random.InitState(int.Parse(args[0]));
        }
        Scene.Build();
        Host host = new Host();
        host.Wait(0.1f);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line.Trim());
            Console.Write(host.Run(line));
        }
        Console.WriteLine("exceptions logged: " + Engine.ExceptionCount);
        return 0;
    }
}
