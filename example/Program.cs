// The host example: starts the game from its start scene and plays the user's steps from the command line.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		StartScene.Build();
		StartScene.Frames(150);
		Console.WriteLine("=== start");
		Console.Write(StartScene.Screen());
		foreach (string step in args)
		{
			string error = StartScene.Step(step);
			StartScene.Frames(60);
			Console.WriteLine("=== " + step + (error != null ? "  (" + error + ")" : string.Empty));
			Console.Write(StartScene.Screen());
		}
		return 0;
	}
}
