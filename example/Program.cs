using System.Globalization;
using UnityEngine;

// Starts the game in the logo scene and plays it from commands on standard input, one a line:
// tap NAME, drag C R C R, back, wait S. After each, 3 simulated seconds run and the screen prints.
// Options: --editor (Application.isEditor: taps become mouse clicks), --data DIR (the save folder).
string data = "save";
bool editor = false;
for (int i = 0; i < args.Length; i++) {
	if (args[i] == "--editor") editor = true;
	else if (args[i] == "--data") data = args[++i];
}

Host.Start(data, editor);
Host.Run(3);
Console.WriteLine(Host.Screen());
string line;
while (!Engine.quitRequested && (line = Console.ReadLine()) != null) {
	string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	if (words.Length == 0) continue;
	Console.WriteLine("> " + line);
	switch (words[0]) {
		case "tap":
			if (!Host.Tap(words[1])) Console.WriteLine("no " + words[1] + " on screen");
			break;
		case "drag":
			int[] at = words.Skip(1).Select(int.Parse).ToArray();
			if (!Host.Drag(at[0], at[1], at[2], at[3])) Console.WriteLine("no tile there");
			break;
		case "back":
			Engine.Key(KeyCode.Escape);
			break;
		case "wait":
			Host.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
			break;
		default:
			Console.WriteLine("commands: tap NAME, drag C R C R, back, wait S");
			break;
	}
	Host.Run(3);
	Console.WriteLine(Host.Screen());
}
