using System;
using UnityEngine;

/// <summary>
/// `dotnet run --project host`: starts the game at the title and reads one command a line from
/// standard input (frames N, click NAME, press NAME, release NAME, type NAME TEXT, ui, quit).
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		var host = new GameHost();
		host.Start(args.Length > 0 ? args[0] : "Title");
		host.Frames(30);
		Console.WriteLine("scene " + host.Scene);
		string strLine;
		while (!EngineLoop.QuitRequested && (strLine = Console.ReadLine()) != null)
		{
			Console.Write(host.Command(strLine));
			Console.Out.Flush();
		}
		host.Stop();
		return 0;
	}
}
