using System;
using UnityEngine;

/// <summary>
/// The host's part: builds the scenes, starts at the splash, plays the commands read from standard
/// input, and prints the log, each scene load and the gold.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Start();
        Console.WriteLine("gold " + GameData.Instance.GetGoldNum());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            var error = Player.Run(line);
            if (error != null) Console.WriteLine(error);
            Console.WriteLine("gold " + GameData.Instance.GetGoldNum());
        }
    }
}
