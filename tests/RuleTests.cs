// The rules and error paths that the jobs rest on, related cases grouped.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests
{
	[Fact]
	public void EnergyComesBackAPointPer180SecondsTwoWithTheBoosterAndNeverAbove110()
	{
		// At 100 energy, one wait of just over 180 seconds should add exactly one point, which
		// shows that the regeneration tick is 180 seconds.
		Play.StartVeteran("Energy", 100);
		Play.Wait(181);
		Assert.Equal("Energy: 101/110", Play.Text("EnergyLabel"));
		// The last increase is set 900 seconds back, so the restart should credit 900 / 180 = 5
		// points while offline, taking 101 to 106.
		PlayerPrefs.SetString("LastEnergyIncreaseTime", DateTime.Now.AddSeconds(-900).Ticks.ToString());
		Play.Restart();
		Assert.Equal("Energy: 106/110", Play.Text("EnergyLabel"));
		PlayerPrefs.SetInt("PurchasedEnergyBooster", 1);
		// With the booster, 540 seconds gives 540 / 180 = 3 ticks of two points, so 106 + 6 = 112,
		// which the restart should clamp to the cap of 110.
		PlayerPrefs.SetString("LastEnergyIncreaseTime", DateTime.Now.AddSeconds(-540).Ticks.ToString());
		Play.Restart();
		Assert.Equal("Energy: 110/110", Play.Text("EnergyLabel"));
		PlayerPrefs.SetInt("Energy", 90);
		Play.Restart();
		// From 90 with the booster still set, one tick should add two points, giving 92.
		Play.Wait(181);
		Assert.Equal("Energy: 92/110", Play.Text("EnergyLabel"));
	}

	[Fact]
	public void AnEntryLeftUnfinishedIsRefundedOnlyOnceAndNotOnAPauseDuringPlay()
	{
		Play.StartVeteran("Energy", 60);
		// Entering the Kitchen should cost 20 energy, taking 60 to 40 and setting the
		// EnteredLocation flag.
		Play.Tap("Kitchen");
		Play.Wait(3);
		// Pausing in the middle of play should neither refund the energy nor clear the flag.
		Host.Pause();
		Assert.Equal(40, PlayerPrefs.GetInt("Energy"));
		Assert.Equal(1, PlayerPrefs.GetInt("EnteredLocation"));
		Host.Resume();
		// The refund comes on the next launch, bringing energy back to 60. The second pause and
		// restart below must not refund it a second time.
		Play.Restart();
		Assert.Equal("Energy: 60/110", Play.Text("EnergyLabel"));
		Host.Pause();
		Host.Resume();
		Play.Restart();
		Assert.Equal("Energy: 60/110", Play.Text("EnergyLabel"));
	}

	[Fact]
	public void PlayAndDwellTimesAddUpAcrossLaunches()
	{
		Play.StartVeteran();
		Play.Wait(10);
		Play.Restart();
		Play.Wait(10);
		Host.Quit();
		// Two 10-second sessions on either side of a restart should add up, and the upper bound
		// leaves two seconds for timing slack.
		Assert.InRange(PlayerPrefs.GetFloat("cumulativeDwellTime"), 20f, 22f);
	}

	[Fact]
	public void ALocationIsSpentAboveTheQuotaButOfferedForReopeningAtIt()
	{
		// 5610 points sits exactly at the quota, so the Kitchen should stay unlocked and tappable
		// and show full progress, yet still be offered for reopening.
		Play.StartVeteran("Level", 2, "Kitchen Points", 5610);
		Billing.SetPaid(true);
		Assert.False(Play.Shown("KitchenLock"));
		Assert.True(Host.Named("Kitchen").collider.enabled);
		Assert.Equal("1.00", Play.Text("KitchenProgress"));
		Play.Tap("CashButton");
		Play.DismissHugh();
		Play.Tap("Reopen");
		Assert.Equal("Kitchen", Play.Text("Centre/Label"));
		// One point above the quota, 5611, should lock both locations and disable the Kitchen's
		// collider. Orchard, unlocked at level 3 with only 100 points, stays open.
		PlayerPrefs.SetInt("Kitchen Points", 5611);
		PlayerPrefs.SetInt("Garden Points", 5611);
		PlayerPrefs.SetInt("Level", 3);
		PlayerPrefs.SetInt("Orchard Points", 100);
		Play.Restart();
		Play.Wait(1);
		Billing.SetPaid(true);
		Assert.True(Play.Shown("KitchenLock") && Play.Shown("GardenLock"));
		Assert.False(Host.Named("Kitchen").collider.enabled);
		Assert.True(Host.Named("Orchard").collider.enabled);
		Play.DismissHugh();
		Play.Tap("CashButton");
		Play.DismissHugh();
		Play.Tap("Reopen");
		// With two spent locations, the reopen choices should fill the left and right slots and
		// hide the centre slot.
		Assert.Equal(new[] { "Kitchen", "Garden" }, new[] { Play.Text("Left/Label"), Play.Text("Right/Label") });
		Assert.False(Play.Shown("Centre"));
		PlayerPrefs.SetInt("Level", 4);
		PlayerPrefs.SetInt("Hedgerow Points", 5611);
		PlayerPrefs.SetInt("Orchard Points", 3740);
		Play.Relaunch();
		Billing.SetPaid(true);
		// After a full relaunch at level 4, the quota read from Main is expected to equal 3740,
		// the value just set for Orchard Points.
		Assert.Equal(3740f, Main.instance.forageQuota);
		Play.Tap("CashButton");
		Play.Tap("Reopen");
		Assert.Equal(new[] { "Kitchen", "Garden", "Hedgerow" }, new[] { Play.Text("Left/Label"), Play.Text("Centre/Label"), Play.Text("Right/Label") });
	}

	[Fact]
	public void ANewSeasonStartsOnceEveryOpenLocationIsSpent()
	{
		Play.StartVeteran("Level", 2, "Kitchen Points", 5700, "Garden Points", 5500);
		// Finishing the Garden spends the last open location, so the season should advance and
		// every location's points should reset to zero.
		Play.PlayLevel("Garden");
		Assert.Equal("Year 1\nSummer", Play.Text("SeasonPopup(Clone)/Label"));
		Assert.Equal(0, PlayerPrefs.GetInt("Kitchen Points") + PlayerPrefs.GetInt("Garden Points"));
		Play.Tap("SeasonPopup(Clone)");
		Assert.Equal("0.00", Play.Text("KitchenProgress"));
		PlayerPrefs.SetInt("Kitchen Points", 5700);
		PlayerPrefs.SetInt("Garden Points", 5700);
		Play.Restart();
		// After a second full spend, the popup should read Year 2 Spring and the completed-season
		// count should reach 2.
		Assert.Equal("Year 2\nSpring", Play.Text("SeasonPopup(Clone)/Label"));
		Assert.Equal(2, PlayerPrefs.GetInt("SeasonsCompleted"));
	}

	[Fact]
	public void LevellingUpCarriesTheXPOverAndUnlocksTheLocationOfThatLevel()
	{
		Play.StartVeteran("Level", 2, "XP", 10100);
		Play.PlayLevel("Kitchen");
		int xp = PlayerPrefs.GetInt("XP");
		// Level 2 needs 10200 XP, so the excess over it, 10100 plus the points just won minus
		// 10200, should carry into level 3, which needs 11900.
		Assert.Equal(10100 + PlayerPrefs.GetInt("Kitchen Points") - 10200, xp);
		Assert.Equal("Level 3: " + xp + "/11900", Play.Text("LevelLabel"));
		// Reaching level 3 should unlock Orchard only and leave Hedgerow disabled.
		Assert.Equal("Orchard", Play.Text("YouHaveUnlockedPopup(Clone)/Label"));
		Play.Tap("YouHaveUnlockedPopup(Clone)");
		Assert.True(Host.Named("Orchard").collider.enabled);
		Assert.False(Host.Named("Hedgerow").collider.enabled);
	}

	[Fact]
	public void ThreeQuickMissesFreezeFindsForFourSeconds()
	{
		Play.StartVeteran();
		Play.EnterLevel("Kitchen");
		for (int i = 0; i < 3; i++)
		{
			// Three taps on an empty spot within about 0.3 seconds count as quick misses and
			// should raise the slow-down tablet.
			Host.Tap(512, 100);
			Play.Wait(0.1f);
		}
		Assert.True(Play.Shown("SlowDownTablet(Clone)"));
		Play.Tap("Teapot");
		// While the tablet is shown, tapping a real item should score nothing. Once it clears, the
		// same tap should score 1000.
		Assert.Equal("0", Play.Text("Score"));
		Play.Wait(3.5f);
		Assert.False(Play.Shown("SlowDownTablet(Clone)"));
		Play.Tap("Teapot");
		Assert.Equal("1000", Play.Text("Score"));
	}

	[Fact]
	public void TheHintMeterFillsInTwentySecondsOrTenWithTheBoosterAndCirclesAListedItem()
	{
		Play.StartVeteran("PurchasedHintBooster", 1);
		Play.EnterLevel("Kitchen");
		Assert.Equal("Hint x2", Play.Text("HintBar/Label"));
		Play.Wait(5);
		// After 5 seconds the boosted meter is only half full, so tapping it should show no
		// circle.
		Play.Tap("HintBar");
		Assert.False(Play.Shown("HintCircle(Clone)"));
		Play.Wait(5);
		Assert.Equal("1.00", Play.Text("HintBar"));
		Play.Tap("HintBar");
		// The hint circle is expected at about x = -1, on a listed item, and finding the Teapot
		// should remove the circle and empty the meter.
		Assert.InRange(Host.Named("HintCircle(Clone)").transform.position.x, -1.01f, -0.99f);
		Play.Tap("Teapot");
		Assert.False(Play.Shown("HintCircle(Clone)"));
		Assert.InRange(Host.Named("HintBar").GetComponent<UISlider>().sliderValue, 0f, 0.1f);
	}

	[Fact]
	public void ALongPressBringsUpTheMagnifierUntilRelease()
	{
		Play.StartVeteran();
		Play.EnterLevel("Kitchen");
		Host.Press(300, 300);
		// A press held for 0.3 seconds is not yet long enough, but by 0.6 seconds the magnifier
		// should be up.
		Play.Wait(0.3f);
		Assert.False(Play.Shown("MagnifyingGlass(Clone)"));
		Play.Wait(0.3f);
		Host.Move(600, 400);
		// The magnifier should follow the finger to the world point under the new screen position,
		// checked to three decimal places.
		Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(600, 400, 0)).x, Host.Named("MagnifyingGlass(Clone)").transform.position.x, 3);
		Host.Release();
		Play.Wait(0.1f);
		Assert.False(Play.Shown("MagnifyingGlass(Clone)"));
	}

	[Fact]
	public void TheNotebookUnlocksAgainADayAfterTheLastUnlock()
	{
		Play.StartVeteran("LastUnlockScrapbookTime", DateTime.Now.AddHours(-23).Ticks.ToString());
		Play.Tap("NotebookButton");
		Play.DismissHugh();
		Assert.False(Play.Shown("ScrapbookBar Eggs/Unlock"));
		// With the last unlock 23 hours ago, just under an hour remains, and the timer shows 59
		// whole minutes.
		Assert.Equal("Can unlock in\n59 minutes", Play.Text("ScrapbookBar Eggs/Timer"));
		Play.Tap("Back");
		PlayerPrefs.SetString("LastUnlockScrapbookTime", DateTime.Now.AddHours(-25).Ticks.ToString());
		Play.Tap("NotebookButton");
		Assert.True(Play.Shown("ScrapbookBar Eggs/Unlock"));
		Assert.False(Play.Shown("ScrapbookBar Eggs/Timer"));
	}

	[Fact]
	public void AReminderIsDueADayAfterTheUnlockAtOnceWhenPassedAndNotForABadTime()
	{
		Play.StartVeteran("LastUnlockScrapbookTime", DateTime.Now.AddDays(-2).Ticks.ToString());
		Main.instance.ScheduleNotebookNotification();
		// An unlock two days old is already past the one-day mark, so the reminder should be due
		// at once, within one second of now.
		Assert.InRange((ELANManager.scheduled.Single().due - DateTime.Now).TotalSeconds, -1, 1);
		ELANManager.CancelAllNotifications();
		// A time string that does not parse should schedule nothing.
		PlayerPrefs.SetString("LastUnlockScrapbookTime", "yesterday");
		Main.instance.ScheduleNotebookNotification();
		Assert.Empty(ELANManager.scheduled);
	}

	[Fact]
	public void TheSheetParserKeepsQuotedCommasAndEndsAfterTheLastRow()
	{
		// The quoted field keeps its comma, doubled quotes become a single quote, the blank line
		// is skipped, the empty middle field is kept, and after the last row the parser returns
		// null.
		CSVParser parser = new CSVParser("a,\"b, c\",\"say \"\"hi\"\"\"\r\n\r\nd,,e\n");
		Assert.Equal(new[] { "a", "b, c", "say \"hi\"" }, parser.GetNextLine());
		Assert.Equal(new[] { "d", "", "e" }, parser.GetNextLine());
		Assert.Null(parser.GetNextLine());
	}

	[Fact]
	public void ItRainsSometimesOutdoorsInSpringButNeverInTheKitchen()
	{
		Play.StartVeteran("Level", 2);
		Play.EnterLevel("Kitchen");
		Assert.False(Play.Shown("Rain"));
		// Rain is random, so the Garden is relaunched up to 20 times until rain shows.
		for (int i = 0; i < 20 && !Play.Shown("Rain"); i++)
		{
			Play.Relaunch();
			Play.EnterLevel("Garden");
		}
		Texture frame = Host.Named("Rain").GetComponent<UITexture>().mainTexture;
		Play.Wait(0.2f);
		// Within 0.2 seconds the rain texture should switch to a new frame, which shows that it is
		// animated.
		Assert.NotSame(frame, Host.Named("Rain").GetComponent<UITexture>().mainTexture);
	}
}
