// One test a job of ../shared/JOBS.md, played through player's scene.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests
{
	[Fact]
	public void LaunchShowsEachFirstRunPopupOnceThenTheMapAndTheSeason()
	{
		// Start with no saved pairs deletes the prefs file first, so this is a brand-new player's
		// first launch.
		Play.Start();
		Play.Wait(1);
		Assert.True(Play.Shown("IAPPopup(Clone)"));
		Assert.Equal("Year 1\nSpring", Play.Text("SeasonPopup(Clone)/Label"));
		Assert.Equal("Energy: 110/110", Play.Text("EnergyLabel"));
		Assert.Equal("Level 1: 0/8500", Play.Text("LevelLabel"));
		Assert.Equal("Credits: 0", Play.Text("CashLabel"));
		Assert.Equal("1.00", Play.Text("EnergyBar"));
		Play.Tap("IAPPopup(Clone)/Close");
		Assert.True(Play.Shown("NotificationPopup(Clone)"));
		Play.Tap("No");
		Assert.Equal(1, PlayerPrefs.GetInt("NotificationsDisabled"));
		// Restart quits and rebuilds the scene from the saved prefs file, so this second launch
		// checks that the flags saved by the first keep all three launch popups away.
		Play.Restart();
		Play.Wait(1);
		Assert.False(Play.Shown("IAPPopup(Clone)") || Play.Shown("NotificationPopup(Clone)") || Play.Shown("RegisterPopup(Clone)"));
		// Prefs written now reach the game only through the next restart; with TutorialStep at 4
		// the registration popup is expected, and Restart runs just one frame, so it must be up at
		// once.
		PlayerPrefs.SetInt("TutorialStep", 4);
		Play.Restart();
		Assert.True(Play.Shown("RegisterPopup(Clone)"));
		Play.Restart();
		Assert.False(Play.Shown("RegisterPopup(Clone)"));
	}

	[Fact]
	public void EnergyIsSpentOnEntryAndGivenBackWhenTheLevelIsLeftUnfinished()
	{
		Play.StartVeteran();
		Play.Tap("Kitchen");
		// Full energy of 110 drops to 90, so entering a location costs 20.
		Play.Wait(1);
		Assert.Equal("Energy: 90/110", Play.Text("EnergyLabel"));
		Play.Wait(2);
		// Restarting while the level is still open leaves it unfinished, and the next launch must
		// show the 20 given back.
		Play.Restart();
		Assert.Equal("Energy: 110/110", Play.Text("EnergyLabel"));
	}

	[Fact]
	public void EnteringALocationChecksItsQuotaThenEnergyThenOpensTheLevel()
	{
		// Pairs given to StartVeteran are set after its defaults, so Energy 10 overwrites the
		// default 110; Kitchen Points of 10000 at Level 2 put the Kitchen under its lock.
		Play.StartVeteran("Level", 2, "Kitchen Points", 10000, "Energy", 10);
		Play.Tap("KitchenLock");
		Assert.True(Play.Shown("NothingLeftPopup(Clone)"));
		Play.Tap("NothingLeftPopup(Clone)/Close");
		// With 10 energy, under the entry cost of 20, the Garden tap is followed by speech and a
		// Refill button that fills energy back to 110.
		Play.Tap("Garden");
		Play.DismissHugh();
		Play.Tap("Refill");
		Assert.Equal("Energy: 110/110", Play.Text("EnergyLabel"));
		PlayerPrefs.SetInt("Energy", 10);
		Play.Relaunch();
		Play.Tap("Garden");
		Assert.True(Play.Shown("GetEnergyPopup(Clone)"));
		Play.Tap("GetEnergyPopup(Clone)/Close");
		PlayerPrefs.SetInt("Energy", 110);
		Play.Relaunch();
		Play.Tap("Garden");
		Assert.True(Play.Shown("LoadingScreen(Clone)"));
		Play.Wait(2);
		Assert.True(Play.Shown("HiddenObjectGame(Clone)"));
		Assert.False(Play.Shown("MapMenu(Clone)") || Play.Shown("LoadingScreen(Clone)"));
		Assert.Equal(90, PlayerPrefs.GetInt("Energy"));
	}

	[Fact]
	public void ALevelListsSixWordsAndIsWonWithFiveFinds()
	{
		Play.StartVeteran();
		Play.EnterLevel("Kitchen");
		Assert.Equal(new[] { "Teapot", "Eggs", "Chives", "Rolling Pin", "Spoon", "Honey" }, Play.Listed());
		// Jug is not among the six listed words, so the tap is a miss: its name floats up in red
		// and the score stays 0.
		Play.Tap("Jug");
		Assert.Equal("Jug", Play.Text("FloatingLabelRed(Clone)"));
		Play.Wait(1.5f);
		// An exact float compare, which holds when a tween sets its end value exactly, as the stub
		// iTween does once its time is up.
		Assert.Equal(0.01f, Host.Named("FloatingLabelRed(Clone)").transform.localScale.x);
		Assert.Equal("0", Play.Text("Score"));
		Play.Tap("Teapot");
		Assert.Equal("1000", Play.Text("Score"));
		// The tap on Teapot scores 1000, and box 0 now shows Jug, the word missed above.
		Assert.Equal("Jug", Play.Text("Box0/Label"));
		Play.Tap("Spoon");
		Assert.False(Play.Shown("Spoon"));
		Play.FindFive();
		Assert.Equal("Found 5/5", Play.Text("Ingredients"));
		Play.Tap("Share");
		Assert.StartsWith("I've just scored", Play.Text("FacebookSharePopup(Clone)/Title"));
		Play.Tap("FacebookSharePopup(Clone)/Yes");
		Play.Wait(2.5f);
		int xp = int.Parse(Play.Text("XP").Replace("XP: +", ""));
		// Each quick find adds nearly the whole 1000 of its time bonus.
		Assert.True(xp > 1000);
		Play.Tap("Continue");
		Play.Wait(1);
		Assert.False(Play.Shown("HiddenObjectGame(Clone)"));
		Assert.Equal("Level 1: " + xp + "/8500", Play.Text("LevelLabel"));
	}

	[Fact]
	public void FinishedLevelsAddXPAndPointsAndALevelUpUnlocksTheNextLocation()
	{
		// 8400 XP is 100 short of the 8500 that level 1 needs, so any finished level crosses it.
		Play.StartVeteran("XP", 8400, "Energy", 50);
		Assert.False(Host.Named("Garden").collider.enabled);
		Play.PlayLevel("Kitchen");
		int xp = PlayerPrefs.GetInt("XP");
		// Leftover XP carries into level 2: with, say, 3000 Kitchen points, 8400 + 3000 - 8500 =
		// 2900, shown as "Level 2: 2900/10200".
		Assert.Equal(8400 + PlayerPrefs.GetInt("Kitchen Points") - 8500, xp);
		Assert.Equal("Level 2: " + xp + "/10200", Play.Text("LevelLabel"));
		Play.Wait(4);
		Assert.Equal("Energy: 50/110", Play.Text("EnergyLabel"));
		Assert.True(Play.Shown("YouHaveUnlockedPopup(Clone)"));
		Play.Tap("YouHaveUnlockedPopup(Clone)");
		Play.Wait(1);
		Assert.True(Host.Named("Garden").collider.enabled);
	}

	[Fact]
	public void TheTutorialRunsFromTheFirstLaunchToItsEndAndResumesAfterARestart()
	{
		Play.Start();
		Play.CloseLaunchPopups();
		Play.DismissHugh();
		Play.Tap("SeasonPopup(Clone)");
		Play.DismissHugh();
		Assert.Equal(2, PlayerPrefs.GetInt("TutorialStep"));
		Play.EnterLevel("Kitchen");
		Play.FindFive();
		Play.Wait(3.5f);
		Play.DismissHugh();
		Assert.Equal(7, PlayerPrefs.GetInt("TutorialStep"));
		Play.Restart();
		Play.Wait(1);
		// The tutorial component on the main camera must resume at step 7, read back from prefs,
		// rather than start again.
		Assert.Equal(7, Camera.main.GetComponent<Tutorial>().tutorialStep);
		Play.Tap("RegisterPopup(Clone)/Close");
		Play.Tap("NotebookButton");
		Play.DismissHugh();
		Play.Tap("Back");
		Play.Wait(1);
		Play.DismissHugh();
		Assert.Equal(10, PlayerPrefs.GetInt("TutorialStep"));
		// null skips the location tap, since the tutorial has already brought up the level.
		Play.PlayLevel(null);
		// Plays Kitchen levels until PlayedTutorial is set, at most 12; when energy is under the
		// entry cost of 20, a Kitchen tap and Refill top it up, and a season popup between levels
		// is closed.
		for (int level = 0; level < 12 && PlayerPrefs.GetInt("PlayedTutorial") == 0; level++)
		{
			if (PlayerPrefs.GetInt("Energy") < 20)
			{
				Play.Tap("Kitchen");
				Play.DismissHugh();
				Play.Tap("Refill");
			}
			Play.PlayLevel("Kitchen");
			if (Play.Shown("SeasonPopup(Clone)")) Play.Tap("SeasonPopup(Clone)");
		}
		Assert.Equal(1, PlayerPrefs.GetInt("PlayedTutorial"));
		// XP varies, so only the first seven characters, "Level 2", are checked.
		Assert.Equal("Level 2", Play.Text("LevelLabel").Substring(0, 7));
	}

	[Fact]
	public void TheNotebookListsVisitedLocationsItemsFoundFirstAndUnlocksOneADay()
	{
		// Found-item keys are "FoundItem" plus the item's name in lower case, as honey here and
		// butter below.
		Play.StartVeteran("FoundItemhoney", 1, "Level", 2);
		Play.Tap("Garden");
		Play.Tap("NotebookButton");
		Assert.False(Play.Shown("Scrapbook(Clone)"));
		Play.Wait(2);
		Play.Relaunch();
		Play.Tap("NotebookButton");
		string[] items = Host.Objects.Where(go => go.name.StartsWith("ScrapbookBar ")).Select(go => go.transform.Find("Name").GetComponent<UILabel>().text).ToArray();
		// The found item, Honey, comes first, then the rest in alphabetical order.
		Assert.Equal(new[] { "Honey", "Broad Beans", "Butter", "Chives", "Courgette", "Eggs", "Mint", "Nettles", "Rhubarb", "Strawberry Jam", "Wild Garlic" }, items);
		Play.DismissHugh();
		Play.Tap("ScrapbookBar Butter/Unlock");
		Assert.Equal(1, PlayerPrefs.GetInt("FoundItembutter"));
		Assert.StartsWith("I have just found Butter", Play.Text("FacebookSharePopup(Clone)/Title"));
		Play.Tap("FacebookSharePopup(Clone)/No");
		Play.Wait(1);
		Assert.False(Play.Shown("ScrapbookBar Butter/Shared"));
		// After an unlock the next bar must wait a day, shown in whole hours, and its Unlock
		// button is gone.
		Assert.Equal("Can unlock in\n23 hours", Play.Text("ScrapbookBar Eggs/Timer"));
		Assert.False(Play.Shown("ScrapbookBar Eggs/Unlock"));
		Assert.Single(ELANManager.scheduled);
		// One reminder is scheduled, due 24 hours after the unlock, less the time the test has run
		// since.
		Assert.InRange((ELANManager.scheduled[0].due - DateTime.Now).TotalHours, 23.9, 24);
		Play.DismissHugh();
		Play.Tap("Back");
		Assert.False(Play.Shown("Scrapbook(Clone)"));
	}

	[Fact]
	public void TheRecipeBookNumbersEveryRecipeGreysTheUnearnedAndScrollsToAPage()
	{
		Play.StartVeteran("FoundRecipeNettle Soup", 1);
		Play.Tap("NotebookButton");
		Play.DismissHugh();
		Play.Tap("RecipeTab");
		Assert.Equal("Contents\n", Play.Text("IndexLabel"));
		GameObject omelette = Play.Find("RecipeIndexBar(Clone)", "Title", "Spring Omelette");
		GameObject soup = Play.Find("RecipeIndexBar(Clone)", "Title", "Nettle Soup");
		Assert.Equal("1.   Spring Omelette", omelette.transform.Find("Title").GetComponent<UILabel>().text);
		// A red channel of 0.5 greys the title of the Spring Omelette, which this player has not
		// earned.
		Assert.Equal(0.5f, omelette.transform.Find("Title").GetComponent<UILabel>().color.r);
		Assert.Equal("2.   Nettle Soup", soup.transform.Find("Title").GetComponent<UILabel>().text);
		Assert.False(Play.Shown("Spring Omelette(Clone)"));
		Vector3 soupLine = soup.transform.position;
		Play.TapAt(soup);
		// Tapping the index line must bring the soup's page to the height of that line, within
		// 0.01.
		Assert.InRange(Host.Named("Nettle Soup(Clone)").transform.position.y, soupLine.y - 0.01f, soupLine.y + 0.01f);
		for (int drag = 0; drag < 3; drag++)
		{
			// Each drag runs from y 760, near the top of the 768-pixel screen, to its bottom edge;
			// after three, the bars must rest at local y -33, to three decimals.
			Host.Press(512, 760);
			Host.Move(512, 0);
			Host.Release();
		}
		Assert.Equal(-33f, Host.Named("Bars").transform.localPosition.y, 3);
		Play.Tap("NotebookTab");
		Assert.True(Play.Shown("ScrapbookBar Eggs"));
	}

	[Fact]
	public void FindingEveryIngredientOfTheTargetedRecipeAcrossLevelsUnlocksIt()
	{
		Play.StartVeteran();
		Play.PlayLevel("Kitchen");
		// Ingredient keys join item and recipe, as "FoundIngredient" + eggs + "ForRecipe" + Spring
		// Omelette; one finished level finds the eggs but not the whole recipe.
		Assert.Equal(1, PlayerPrefs.GetInt("FoundIngredienteggsForRecipeSpring Omelette"));
		Assert.Equal(0, PlayerPrefs.GetInt("FoundRecipeSpring Omelette"));
		Play.EnterLevel("Kitchen");
		Play.FindFive();
		Play.Tap("Continue");
		Assert.Equal("Recipe unlocked:\nSpring Omelette", Play.Text("RecipeUnlockPopup(Clone)/Label"));
		Assert.Equal(1, PlayerPrefs.GetInt("FoundRecipeSpring Omelette"));
		// 512, 384 is the centre of the 1024 by 768 stub screen; a tap there closes the popup, as
		// LeaveLevel does.
		Host.Tap(512, 384);
		Play.Wait(1);
		Assert.False(Play.Shown("HiddenObjectGame(Clone)"));
		Assert.True(Play.Shown("MapMenu(Clone)"));
	}

	[Fact]
	public void TheStoreSellsThroughBillingOnlyWhenPaidAndShowsOwnedBoosters()
	{
		Play.StartVeteran("Energy", 50);
		Play.Tap("CashButton");
		Assert.Contains("audio_056", Play.Text("Speech"));
		Play.DismissHugh();
		Assert.Equal("Total Credits: 0", Play.Text("Credits"));
		// Billing is not paid yet, so these purchases must change nothing: no booster, no X2 mark,
		// energy still 50.
		Play.Tap("BuyEnergyBooster");
		Play.Tap("Buy20Energy");
		Play.Wait(4);
		Assert.Equal(0, PlayerPrefs.GetInt("PurchasedEnergyBooster"));
		Assert.False(Play.Shown("X2"));
		Assert.Equal("Energy: 50/110", Play.Text("EnergyLabel"));
		// With billing set to succeed, 50 + 20 gives 70, and the max-energy purchase then fills it
		// to 110.
		Billing.SetPaid(true);
		Play.Tap("BuyEnergyBooster");
		Play.Tap("BuyHintBooster");
		Play.Tap("Buy20Energy");
		Play.Wait(4);
		Assert.Equal("Energy: 70/110", Play.Text("EnergyLabel"));
		Play.Tap("BuyMaxEnergy");
		Play.Wait(4);
		Assert.Equal("Energy: 110/110", Play.Text("EnergyLabel"));
		Assert.True(Play.Shown("X2"));
		Assert.Equal("Owned", Play.Text("BuyEnergyBooster/Label"));
		Assert.Equal("Owned", Play.Text("BuyHintBooster/Label"));
		Assert.False(Host.Named("BuyHintBooster").collider.enabled);
		Play.Restart();
		Play.Wait(1);
		Assert.True(Play.Shown("X2"));
	}

	[Fact]
	public void ASpentLocationIsReopenedForTenCredits()
	{
		Play.StartVeteran("Level", 2, "Kitchen Points", 10000, "Cash", 20);
		Assert.True(Play.Shown("KitchenLock"));
		Play.Tap("CashButton");
		Play.DismissHugh();
		Play.Tap("Reopen");
		Assert.False(Play.Shown("Centre"));
		Billing.SetPaid(true);
		Play.Tap("Reopen");
		Assert.Equal("Kitchen", Play.Text("Centre/Label"));
		Assert.False(Play.Shown("Left") || Play.Shown("Right"));
		Play.Tap("Centre");
		Assert.Equal("Unlocked Kitchen", Play.Text("CashMenuPopup(Clone)/Label"));
		// Reopening clears the Kitchen's points and leaves 20 - 10 = 10 credits.
		Assert.Equal(0, PlayerPrefs.GetInt("Kitchen Points"));
		Play.Wait(4);
		Assert.Equal("Total Credits: 10", Play.Text("Credits"));
		Assert.False(Play.Shown("KitchenLock"));
		Assert.True(Host.Named("Kitchen").collider.enabled);
	}

	[Fact]
	public void NotificationsAreAskedOnceAndTheNotebookReminderFollowsTheSetting()
	{
		Play.Start("LastUnlockScrapbookTime", DateTime.Now.AddHours(-8).Ticks.ToString());
		Play.CloseLaunchPopups();
		Assert.Equal(0, PlayerPrefs.GetInt("NotificationsDisabled"));
		Assert.Single(ELANManager.scheduled);
		// Yes to notifications schedules one notebook reminder for the next unlock: 24 - 8 = 16
		// hours ahead.
		Assert.InRange((ELANManager.scheduled[0].due - DateTime.Now).TotalHours, 15.9, 16);
		// Setting the flag must clear the schedule at once, and the flag must survive the restart
		// below.
		Main.instance.notificationsDisabled = true;
		Assert.Empty(ELANManager.scheduled);
		Play.Restart();
		Assert.True(Main.instance.notificationsDisabled);
		Main.instance.ScheduleNotebookNotification();
		Assert.Empty(ELANManager.scheduled);
	}

	[Fact]
	public void ShareAndRegistrationPopupsDoTheirWork()
	{
		Play.Start("TutorialStep", 4, "ShowedIAPPopup", 1, "ShowedNotificationPopup", 1, "LastEnergyIncreaseTime", DateTime.Now.Ticks.ToString());
		Play.Wait(1);
		Transform terms = Host.Named("Terms").transform;
		Host.Press(512, 300);
		Host.Move(512, 400);
		Host.Release();
		// A 100-pixel drag is 100 / 384, about 0.26 world units at orthographic size 1; dividing
		// by 0.0026042 gives about 100, so Terms is expected near 133.
		Assert.Equal(33f + 100f / 384f / 0.0026042f, terms.localPosition.y, 0);
		int opened = C4Registration.opened;
		Play.Tap("Register");
		Assert.Equal(opened + 1, C4Registration.opened);
		Assert.False(Play.Shown("RegisterPopup(Clone)"));
		PlayerPrefs.SetInt("PlayedTutorial", 1);
		Play.Relaunch();
		Play.Tap("Share");
		Assert.StartsWith("I am playing", Play.Text("FacebookSharePopup(Clone)/Title"));
		Play.Tap("FacebookSharePopup(Clone)/No");
		Play.Tap("NotebookButton");
		Play.DismissHugh();
		Play.Tap("ScrapbookBar Butter/Unlock");
		Assert.Equal("Share", Play.Text("FacebookSharePopup(Clone)/Yes/Label"));
		Assert.Equal("Skip", Play.Text("FacebookSharePopup(Clone)/No/Label"));
		Assert.Equal(32, Host.Named("Picture").GetComponent<UITexture>().mainTexture.width);
		Play.Tap("FacebookSharePopup(Clone)/Yes");
		Assert.False(Play.Shown("FacebookSharePopup(Clone)"));
		Assert.True(Play.Shown("ScrapbookBar Butter/Shared"));
		Assert.Contains("audio_057", Play.Text("Speech"));
	}

	[Fact]
	public void EveryFifthFinishedLevelShowsAnInterstitial()
	{
		// ForageCount 3 goes to 4 after one level, with no interstitial, and to 5 after the next,
		// which shows one.
		Play.StartVeteran("ForageCount", 3);
		int shown = ChartboostAndroid.shown;
		Play.PlayLevel("Kitchen");
		Assert.Equal(shown, ChartboostAndroid.shown);
		Play.PlayLevel("Kitchen");
		Assert.Equal(shown + 1, ChartboostAndroid.shown);
		Assert.Equal(5, PlayerPrefs.GetInt("ForageCount"));
	}

	[Fact]
	public void TheScreenFollowsTheDeviceIntoEitherLandscape()
	{
		Play.StartVeteran();
		Host.deviceOrientation = DeviceOrientation.LandscapeRight;
		// 0.1 s is three frames of 1/30 s; a Portrait device below must leave the screen in
		// landscape.
		Play.Wait(0.1f);
		Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
		Host.deviceOrientation = DeviceOrientation.Portrait;
		Play.Wait(0.1f);
		Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
		Host.deviceOrientation = DeviceOrientation.LandscapeLeft;
		Play.Wait(0.1f);
		Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
	}
}
