// The example: boots the game on the server stand-in, then takes typed commands on standard input.
using System;
using UnityHost;

namespace Example
{
	/// <summary>
	/// Each command is read from standard input and handled before the next one. The end of input
	/// ends the loop just as quit does.
	/// </summary>
	static class Program
	{
		const string Help = "commands: tap PATH, drag PATH DX, frames N, show, quit";
		static int seen;

		static int Main()
		{
			using (ExampleHost host = new ExampleHost()) {
				Console.WriteLine(host.Boot() ? "started" : "the start stopped");
				PrintExceptions();
				Show(host);
				Console.WriteLine(Help);
				for (string line; (line = Console.ReadLine()) != null; ) {
					// Splitting into at most two parts keeps everything after the command as one
					// word, so a path with spaces stays whole. The drag branch splits off its last
					// space itself.
					string[] words = line.Trim().Split(' ', 2);
					if (words[0] == "quit") break;
					else if (words[0] == "show") Show(host);
					else if (words[0] == "frames" && words.Length > 1 && int.TryParse(words[1], out int n)) host.Frames(n);
					else if (words[0] == "tap" && words.Length > 1) {
						if (!host.Tap(words[1])) Console.WriteLine("nothing to tap at " + words[1]);
						host.Frames(30);
					}
					else if (words[0] == "drag" && words.Length > 1 && words[1].Contains(' ')) {
						int at = words[1].LastIndexOf(' ');
						if (!float.TryParse(words[1].Substring(at + 1), out float dx) || !host.Drag(words[1].Substring(0, at), dx))
							Console.WriteLine("nothing to drag at " + words[1]);
						host.Frames(5);
					}
					else if (words[0] != "") Console.WriteLine(Help);
					PrintExceptions();
				}
			}
			return 0;
		}

		static void Show(ExampleHost host)
		{
			foreach (string line in host.Show()) Console.WriteLine(line);
		}

		/// <summary>The script exceptions the engine caught since the last call.</summary>
		static void PrintExceptions()
		{
			// seen persists between calls, so each caught exception is printed only once.
			for (; seen < Engine.Exceptions.Count; seen++) Console.WriteLine("exception: " + Engine.Exceptions[seen].Message);
		}
	}
}
