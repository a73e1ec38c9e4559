// The start: does Unity's part for the game's scripts. Loads the main menu, then reads one command
// a line from standard input (see README) until the input ends, `quit`, or the game quits.
using System;
using UnityEngine;

Scenes.Register();
UnityEngine.Random.InitState(args.Length == 2 && args[0] == "--seed" ? int.Parse(args[1]) : Environment.TickCount);
var session = new Session();
EngineLoop.Start(Scenes.MainMenu);
session.Frame();

string line;
while ((line = Console.ReadLine()) != null)
{
    if (Console.IsInputRedirected) Console.WriteLine($"> {line}");
    if (!session.Execute(line)) break;
}
