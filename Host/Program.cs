// The start of the game here: does the engine player's part (see README.md). Reads the typed commands
// on standard input (see GameHost) and prints what each shows.
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		GameHost host = new GameHost();
		host.Start();
		string line;
		while (!host.Quit && (line = Console.ReadLine()) != null)
		{
			Console.Write(host.Execute(line));
			Console.Out.Flush();
		}
		host.Stop();
		return 0;
	}
}
