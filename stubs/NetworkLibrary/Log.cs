// Stand-in for the network library's log (NetworkLibrary.Log): error lines go to standard error.
using System;

namespace NetworkLibrary
{
	public static class Log
	{
		public static void PrintError(string strMessage)
		{
			Console.Error.WriteLine("[NetworkLibrary] " + strMessage);
		}
	}
}
