// The start: `dotnet run --project player [PREFS_FILE]` builds the main scene, runs Awake and Start, then reads
// commands, one a line, until quit or the end of input (see README.md).
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		MainScene.Build(args.Length > 0 ? args[0] : "player.prefs");
		Host.Frame();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// A null separator splits on any whitespace, and blank lines are skipped before they
			// are echoed.
			string[] word = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (word.Length == 0) continue;
			Console.WriteLine("> " + line.Trim());
			if (word[0] == "quit") break;
			// The rest is the line after the first word, trimmed, so "tap Play Button" passes
			// "Play Button" as one name.
			Run(word, line.Trim().Substring(word[0].Length).Trim());
		}
		Host.Quit();
	}

	/// <summary>
	/// The invariant culture makes "0.5" parse the same in any locale; a bad number throws a
	/// FormatException, which Run reports.
	/// </summary>
	static float N(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static void Run(string[] word, string rest)
	{
		try
		{
			switch (word[0])
			{
				case "wait": Host.Step(N(word[1])); break;
				case "tap":
					// This reads coordinates only when there are exactly two arguments and the
					// first parses as a number; any other form taps by name.
					if (word.Length == 3 && float.TryParse(word[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)) Host.Tap(x, N(word[2]));
					else if (!Host.Tap(rest)) Console.WriteLine("nothing named " + rest);
					break;
				case "hold":
					Host.Press(N(word[1]), N(word[2]));
					Host.Step(N(word[3]));
					Host.Release();
					break;
				case "drag":
					Host.Press(N(word[1]), N(word[2]));
					// The pointer moves in ten equal steps, so a drag from 0 0 to 100 50 passes 10
					// 5, 20 10 and so on, ending at 100 50.
					for (int i = 1; i <= 10; i++) Host.Move(N(word[1]) + (N(word[3]) - N(word[1])) * i / 10f, N(word[2]) + (N(word[4]) - N(word[2])) * i / 10f);
					Host.Release();
					break;
				// Index 0, the enum's first name, is refused, and so is any unknown or differently
				// cased name, which falls to the help line.
				case "turn" when word.Length == 2 && Array.IndexOf(Enum.GetNames(typeof(DeviceOrientation)), word[1]) > 0:
					Host.deviceOrientation = (DeviceOrientation)Enum.Parse(typeof(DeviceOrientation), word[1]);
					break;
				case "look": Look(); break;
				case "pause": Host.Pause(); break;
				case "resume": Host.Resume(); break;
				default: Console.WriteLine("commands: wait S, tap NAME, tap X Y, hold X Y S, drag X1 Y1 X2 Y2, turn ORIENTATION, look, pause, resume, quit"); break;
			}
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
		{
			Console.WriteLine("bad command: " + e.Message);
		}
	}

	// The screen's orientation, then each active object that shows a label's text or a slider's value, and each
	// tappable object.
	static void Look()
	{
		Console.WriteLine("Screen: " + Screen.orientation);
		foreach (GameObject go in Host.Objects)
		{
			// Children named "Label" are prefixed with their parent's name, as in "Play/Label", so
			// that they can be told apart.
			string name = go.transform.parent != null && go.name == "Label" ? go.transform.parent.name + "/" + go.name : go.name;
			UILabel label = go.GetComponent<UILabel>();
			UISlider slider = go.GetComponent<UISlider>();
			Collider collider = go.collider;
			if (label != null && label.text.Length > 0) Console.WriteLine("  " + name + ": " + label.text.Replace("\n", " / "));
			if (slider != null) Console.WriteLine("  " + name + ": " + slider.sliderValue.ToString("0.00", CultureInfo.InvariantCulture));
			if (collider != null && collider.enabled)
			{
				Vector3 p = Host.ScreenPoint(go);
				// These rounded coordinates can be given back to "tap X Y".
				Console.WriteLine("  [tap " + name + "] at " + Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y));
			}
		}
	}
}
