using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The phone's part: builds the scene, then reads "Method argument" lines from standard input,
/// delivers each to the main object as the Android app's UnitySendMessage does, runs frames, and
/// prints every call the scripts make to the activity. "show" prints humanObject's parts.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		FittingRoomScene.Build(args.Length > 0 ? args[0] : Path.Combine(".", "persistent"));
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0)
			{
				continue;
			}
			if (line == "show")
			{
				FittingRoomScene.DescribeHuman().ForEach(Console.WriteLine);
				continue;
			}
			int space = line.IndexOf(' ');
			string method = space < 0 ? line : line.Substring(0, space);
			string argument = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
			UnityPlayer.UnitySendMessage(FittingRoomScene.MainObject, method, argument);
			FittingRoomScene.RunUntilIdle();
			foreach (string call in UnityPlayer.AndroidCalls)
			{
				Console.WriteLine(call);
			}
			UnityPlayer.AndroidCalls.Clear();
			foreach (string log in UnityPlayer.Logs)
			{
				if (!log.StartsWith("Log:"))
				{
					Console.Error.WriteLine(log);
				}
			}
			UnityPlayer.Logs.Clear();
		}
	}
}
