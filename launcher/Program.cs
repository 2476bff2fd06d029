// The start program: loads the boot scene, then reads typed commands, one a line, until the input
// ends or the game quits. See README.md for the commands.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Host.Start();
		Console.WriteLine("North vs South: scene " + Application.loadedLevelName + " (type a command; 'show' prints the screen)");
		string line;
		while (!UnityEngine.Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
			Console.WriteLine("> " + line.Trim());
			try { Console.Write(Host.Run(line)); }
			catch (Exception e) { Console.WriteLine("Error: " + e); }
		}
		Console.WriteLine(UnityEngine.Engine.QuitRequested ? "The game quit." : "End of input.");
		return 0;
	}
}
