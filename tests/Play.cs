// Drives the game as the player does: player's scene, the engine's host side, taps and waits.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
	public static string prefsFile;

	// A new player, or one whose saved prefs are given as key, value pairs.
	public static void Start(params object[] saved)
	{
		prefsFile = Path.Combine(Path.GetTempPath(), "game-tests.prefs");
		File.Delete(prefsFile);
		Host.Reset(prefsFile);
		for (int i = 0; i < saved.Length; i += 2) Set((string)saved[i], saved[i + 1]);
		PlayerPrefs.Save();
		Restart();
	}

	// A player past the launch popups and the tutorial, with energy stamped now.
	public static void StartVeteran(params object[] saved)
	{
		Start(new object[] { "PlayedTutorial", 1, "TutorialStep", 13, "ShowedIAPPopup", 1, "ShowedNotificationPopup", 1, "RegistrationPopup", 1,
			"Energy", 110, "LastEnergyIncreaseTime", DateTime.Now.Ticks.ToString() }.Concat(saved).ToArray());
		Wait(1);
		DismissHugh();
	}

	// Quits and launches again with what the game saved.
	public static void Restart()
	{
		Host.Quit();
		MainScene.Build(prefsFile);
		Host.Frame();
	}

	// Launches again and dismisses Hugh's greeting.
	public static void Relaunch()
	{
		Restart();
		Wait(1);
		DismissHugh();
	}

	public static void Set(string key, object value)
	{
		if (value is int) PlayerPrefs.SetInt(key, (int)value);
		else if (value is float) PlayerPrefs.SetFloat(key, (float)value);
		else PlayerPrefs.SetString(key, (string)value);
	}

	public static void Wait(float seconds)
	{
		Host.Step(seconds);
	}

	public static void Tap(string name)
	{
		Assert.True(Host.Tap(name), "nothing named " + name);
		Wait(0.6f);
		Assert.Empty(Host.Exceptions);
	}

	public static bool Shown(string name)
	{
		return Host.Named(name) != null;
	}

	public static string Text(string name)
	{
		GameObject go = Host.Named(name);
		Assert.True(go != null, "nothing named " + name);
		return go.GetComponent<UILabel>() != null ? go.GetComponent<UILabel>().text : go.GetComponent<UISlider>().sliderValue.ToString("0.00");
	}

	// The newest object of that name whose child label shows the text.
	public static GameObject Find(string name, string child, string text)
	{
		return Host.Objects.Last(go => go.name == name && go.transform.Find(child).GetComponent<UILabel>().text.Contains(text));
	}

	public static void TapAt(GameObject go)
	{
		Vector3 p = Host.ScreenPoint(go);
		Host.Tap(p.x, p.y);
		Wait(0.6f);
	}

	public static bool HughSpeaks { get { return Text("Speech").Length > 0; } }

	public static void DismissHugh()
	{
		for (int i = 0; i < 10 && HughSpeaks; i++) Tap("Hugh");
	}

	public static void CloseLaunchPopups()
	{
		Wait(1);
		Tap("IAPPopup(Clone)/Close");
		Tap("Yes");
		Wait(0.5f);
	}

	// From the map: enters the location (or none, when the level is already there) and gets the level going.
	public static void EnterLevel(string location)
	{
		if (location != null) Tap(location);
		Wait(3);
		DismissHugh();
		for (int i = 0; i < 4 && (Shown("FindItemPopup(Clone)") || Shown("StartButton")); i++)
		{
			Host.Tap(512, 100);
			Wait(0.6f);
		}
	}

	public static string[] Listed()
	{
		return Enumerable.Range(0, 6).Select(Word).Where(word => word != null).ToArray();
	}

	// The word in text box i, when it can be found.
	static string Word(int box)
	{
		GameObject label = Host.Named("Box" + box + "/Label");
		return label != null && Shown(label.GetComponent<UILabel>().text) ? label.GetComponent<UILabel>().text : null;
	}

	// Taps the words of the text boxes in turn until the score screen is up.
	public static void FindFive()
	{
		for (int i = 0; i < 30 && !Shown("Continue"); i++)
		{
			DismissHugh();
			string word = Word(i % 6);
			if (word == null || Shown("ScoreScreen(Clone)") || Shown("ScoreScreenWithoutBox(Clone)")) continue;
			Tap(word);
		}
		for (int i = 0; i < 10 && !Shown("Continue"); i++) Wait(0.5f);
		DismissHugh();
	}

	// Plays a whole level and comes back to the map.
	public static void PlayLevel(string location)
	{
		EnterLevel(location);
		FindFive();
		LeaveLevel();
	}

	// From the score screen, through a recipe popup if one shows, back to the map.
	public static void LeaveLevel()
	{
		Tap("Continue");
		if (Shown("RecipeUnlockPopup(Clone)")) Host.Tap(512, 384);
		Wait(1);
		DismissHugh();
	}
}
