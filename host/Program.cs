using System;
using UnityEngine;

/// <summary>
/// `dotnet run --project host`: starts the game at the title and runs one command a line from
/// standard input (frames N, click NAME, press NAME, release NAME, drag NAME DX DY, type NAME TEXT, tap,
/// pad [NAME], button N, tilt X Y, ui, quit).
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		GameHost.Start(null, args.Length > 0 ? args[0] : "Title");
		GameHost.Frames(30);
		Console.WriteLine("scene " + GameHost.Scene);
		string strLine;
		while (!EngineLoop.QuitRequested && (strLine = Console.ReadLine()) != null)
		{
			Console.Write(GameHost.Run(strLine));
			Console.Out.Flush();
		}
		GameHost.Stop();
		return 0;
	}
}
