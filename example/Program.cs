/*
 * Reads "--language" and "--seed" pairs from the command line, builds the game through Host, then
 * hands each non-blank line not starting with "#" to Host.Run and prints its reply, turning any
 * exception into one "error:" line so the loop goes on.
 */
using System;
using UnityEngine;

// Starts the game and reads commands, one a line, from standard input; see README.md.
public static class Program
{
	public static void Main (string[] args)
	{
		SystemLanguage language = SystemLanguage.English;
		// With no --seed each run draws from a different seed.
		int seed = Environment.TickCount;
		// Arguments are read in pairs, so a trailing unpaired one is ignored; a bad value makes
		// Parse throw before any command is read.
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args [i] == "--language") {
				language = Enum.Parse<SystemLanguage> (args [i + 1]);
			} else if (args [i] == "--seed") {
				seed = int.Parse (args [i + 1]);
			}
		}
		Host host = Host.Start (language, seed);
		string line;
		while ((line = Console.ReadLine ()) != null) {
			if (line.Trim ().Length == 0 || line.TrimStart ().StartsWith ("#")) {
				continue;
			}
			try {
				Console.WriteLine (host.Run (line));
			} catch (Exception e) {
				Console.WriteLine ("error: " + e.GetType ().Name + ": " + e.Message);
			}
		}
	}
}
