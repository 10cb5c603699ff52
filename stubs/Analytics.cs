// Stand-in for the analytics service: prints each event with its parameters.
using System;

public static class Analytics
{
	public static void Event(string name, params string[] parameters)
	{
		Console.WriteLine("analytics: " + name + (parameters.Length > 0 ? " " + string.Join(" ", parameters) : ""));
	}
}
