/*
 * Runs the map screen of a hidden-object foraging game and holds the player's level, XP, cash,
 * energy, season and per-location forage points, saving changes to PlayerPrefs and showing them on
 * the MapScreen's labels and bars. Start loads saved state and launches InitialCalculations. That
 * coroutine rebuilds the four Location records, starts a new season once every reached location is
 * over quota, checks for a level-up and refreshes the map's locks. EnterLocation spends 20 energy
 * and SpawnGame swaps the map for a HiddenObjectGame; FinishGame then credits points and XP and
 * reruns InitialCalculations. Energy regenerates in Update and, for time spent away, in
 * CalculateStartingEnergy, while several coroutines poll showingSeasonPopup or hugh.blockingInput
 * and continue only once those turn false.
 */
using UnityEngine;
using System.Collections;
using System; 

public class Main : MonoBehaviour
{
    public const bool TOUCH_CONTROLS = false;

    private int year = 1;


    /// <summary>
    /// Static handle to this component, assigned in Awake; the last Main to wake is the one stored.
    /// </summary>
    public static Main instance;
    public MapScreen map;
    public Hugh hugh;
    public int playerLevel = 1;
    /// <summary>
    /// Player level at which each location opens, indexed by LocationID. InitialiseLocations reads
    /// four entries, and CalculateForageQuota tests indices 3, 2 and 1 in that order, treating them
    /// as rising tiers.
    /// </summary>
    public int[] locationUnlockLevels;
    private int seasonsCompleted;
    public Season currentSeason;
    public int playerXP;
    /// <summary>
    /// Set only by CalculateXPToNextLevel from playerLevel, so any read after a level change needs
    /// that call first.
    /// </summary>
    public int xpNeeded;
    public int cash;
    /// <summary>
    /// Capped at 110 when set through RefillEnergy or LevelUp; entering a location costs 20.
    /// </summary>
    public int energy = 110;

    /// <summary>
    /// Rebuilt from scratch by InitialiseLocations from the saved point totals, so in-memory
    /// foragePoints last only if written to PlayerPrefs first, as FinishGame does.
    /// </summary>
    private Location[] locations;
    /// <summary>
    /// Time.realtimeSinceStartup of the last refill; Update grants more energy once 180 seconds
    /// have passed since it.
    /// </summary>
    private float lastEnergyGainTime;
    /// <summary>
    /// True while the map is the active screen. SpawnGame clears it and InitialCalculations sets it
    /// again; EnterLocation ignores presses and CalculateStartingEnergy gives no refund while it is
    /// false.
    /// </summary>
    private bool onMapScreen = true;
    /// <summary>
    /// 1 normally and 2 once the energy booster is bought; it multiplies both live and offline
    /// regeneration.
    /// </summary>
    public int energyBoost = 1;
    public Transform uiCam;

    //scene management
    public SceneLoader sceneLoader;

    //Guide / tutorial
    public Tutorial tutorial;

    private GameObject loader;
    public GameObject loadingScreenPrefab;

    private float lastPurchaseTime;
    public float lastButtonPress;
    /// <summary>
    /// Set by LevelUp and cleared only by FinishGame; InitialCalculations skips Hugh's map greeting
    /// when it is true.
    /// </summary>
    private bool levelledUp;

    /// <summary>
    /// Live popup objects; ShowNotificationPopup waits while showingIAPPopup still refers to an
    /// undestroyed object.
    /// </summary>
    public GameObject showingIAPPopup;
    public GameObject showingNotificationPopup;

    /// <summary>
    /// Holds InitialCalculations and NewLocationDialogue while true; it is set when a season or
    /// hedgerow popup appears and must be cleared for those coroutines to go on.
    /// </summary>
    public bool showingSeasonPopup;

    public AudioClip footsteps;
    public AudioClip water;

    /// <summary>
    /// Points cap per location for the current level, written by CalculateForageQuota and reused by
    /// AnyLocationIsLocked.
    /// </summary>
    public float forageQuota;

    /// <summary>
    /// True only while SpawnGame shows the loading screen.
    /// </summary>
    public bool loadingALocation;
    /// <summary>
    /// While true, EnterLocation returns at once; LockLocationEntry sets it for a fixed time.
    /// </summary>
    private bool lockingLocationEntry;
    public GameObject lastGenericPopup;

    /// <summary>
    /// Both totals are loaded in Start and saved floored on pause and quit; dwellTime grows every
    /// frame in Update.
    /// </summary>
    private float dwellTime;
    internal float playTime;

    /// <summary>
    /// Kept so GetEnergyPopup can destroy an earlier energy popup before opening a new one.
    /// </summary>
    private GameObject energyPopupInstance;
    /// <summary>
    /// True from a GainCash call until its animation's oncomplete handler runs.
    /// </summary>
    internal bool spendingCash;
    private GameObject registerPopupInstance;
    private FacebookSharePopup facebookSharePopupInstance;

    /// <summary>
    /// Stored as 1 or 0 under "NotificationsDisabled"; a missing key reads as enabled.
    /// </summary>
    public bool notificationsDisabled
    {
        get
        {
            return PlayerPrefs.GetInt("NotificationsDisabled", 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("NotificationsDisabled", value ? 1 : 0);
            Debug.Log("VALUE: " + value);
            // Turning notifications off cancels every pending one, while turning them on
            // reschedules just the notebook reminder.
            if (value)
            {
                ELANManager.CancelAllNotifications();
            }
            else
            {
                ScheduleNotebookNotification();
            } 
        }
    }

    /// <summary>
    /// Schedules a local notification for when the next notebook unlock is due. The delay is the
    /// saved tick count of the last unlock, plus Scrapbook.DAYS_BETWEEN_UNLOCKS, minus now, in
    /// whole seconds. If that moment is two hours ahead the delay is 7200; if it has passed, the
    /// delay is clamped to 0. Nothing is scheduled before an unlock time has been saved, and a
    /// string that fails long.Parse is caught and logged.
    /// </summary>
    public void ScheduleNotebookNotification()
    {
        if (notificationsDisabled) return;
        try
        {
            string lastUnlockTimeString = PlayerPrefs.GetString("LastUnlockScrapbookTime", string.Empty);
            if (!string.IsNullOrEmpty(lastUnlockTimeString))
            {
                DateTime lastUnlockTime = new DateTime(long.Parse(lastUnlockTimeString));
                lastUnlockTime = lastUnlockTime.AddDays(Scrapbook.DAYS_BETWEEN_UNLOCKS);
                TimeSpan timeToWait = new TimeSpan(lastUnlockTime.Ticks - DateTime.Now.Ticks);
                int secondsToWait = (int)timeToWait.TotalSeconds;
                if (secondsToWait < 0) secondsToWait = 0;
                ELANManager.SendNotification("Meadow Kitchen Get Foraging",
                    "You can now unlock another ingredient in your Meadow Kitchen note book!",
                    secondsToWait);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Unable to schedule notification for notebook unlock.\n" + ex);
        }
    }

    /// <summary>
    /// Awake runs before any Start, so other components can reach Main.instance from their own
    /// Start.
    /// </summary>
    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// InitialCalculations runs synchronously up to its first yield, so the map, cash, level and
    /// energy are loaded before the tutorial and registration checks below execute.
    /// </summary>
    private void Start()
    {

        // GetInt returns 0 for a missing key, so the IAP popup appears on first launch, and the
        // flag is saved as soon as it is shown.
        if (PlayerPrefs.GetInt("ShowedIAPPopup") == 0)
        {
            showingIAPPopup = Instantiate(Resources.Load("Prefabs/IAPPopup") as GameObject) as GameObject;
            showingIAPPopup.transform.parent = transform;
            PlayerPrefs.SetInt("ShowedIAPPopup", 1);
        }

        if (PlayerPrefs.GetInt("ShowedNotificationPopup") == 0)
        {
            // The notification popup waits until the IAP popup is gone, so the two never overlap.
            StartCoroutine(ShowNotificationPopup());
        }

        // Year starts at 1; the season cycle adds one each time summer turns to spring.
        if (!PlayerPrefs.HasKey("Year")) {
            PlayerPrefs.SetInt("Year", 1);
        }


        //if energy booster has already been purchased, apply it
        if (PlayerPrefs.GetInt("PurchasedEnergyBooster") == 1)
        {
            // Restores the doubled regeneration from the saved purchase flag before energy is
            // calculated.
            energyBoost = 2;
        }
        Analytics.Event("started");

        LogIn();

        // The map is built before the tutorial starts, with the saved step, which decides the early
        // tutorial's season popup.
        tutorial.tutorialStep = PlayerPrefs.GetInt("TutorialStep");
        StartCoroutine(InitialCalculations());

        //if this is their first time playing, play the tutorial
        if (PlayerPrefs.GetInt("PlayedTutorial") == 0)
            StartCoroutine(tutorial.StartTutorial());
        else
            tutorial.tutorialStep = (int)TutorialMessage.completedTutorial;

        // Shown once: after the saved tutorial step passes 3 the key is written, and its presence
        // blocks any repeat.
        if (PlayerPrefs.GetInt("TutorialStep", 0) > 3 && !PlayerPrefs.HasKey("RegistrationPopup"))
        {
            PlayerPrefs.SetInt("RegistrationPopup", 1);
            ShowRegistrationPopup();
        }

        dwellTime = PlayerPrefs.GetFloat("cumulativeDwellTime", 0);
        playTime = PlayerPrefs.GetFloat("cumulativePlayTime", 0);

    }


    /// <summary>
    /// Brings the map screen up to date and decides season and level changes. In order, it makes
    /// sure a map exists and loads cash, level, XP, energy and season. It then builds locations,
    /// starts a new season if needed and waits for its popup, checks for a level-up, animates the
    /// map in and rebuilds locations and locks. Last, it shows the opening Year 1 Spring popup
    /// while the tutorial step is 2 or less.
    /// </summary>
    public IEnumerator InitialCalculations()
    {

        //sort out the map prefab
        if (!map)
        {
            // With no map assigned, or after SpawnGame destroyed it, a fresh one is loaded from
            // Resources and parented to the main camera.
            map = (Instantiate(Resources.Load("Prefabs/MapMenu") as GameObject) as GameObject).GetComponent<MapScreen>();
            map.transform.parent = Camera.main.transform;
        }

        if (energyBoost == 2)
        {
            map.x2.SetActive(true);
        }
        else
        {
            map.x2.SetActive(false);
        }

        // A saved step inside the garden part of the tutorial is moved back to exitedLocation, so
        // a restart resumes from the map rather than mid-garden.
        if (tutorial.tutorialStep == (int)TutorialMessage.switchedToGarden || tutorial.tutorialStep == (int)TutorialMessage.exitedGarden || tutorial.tutorialStep == (int)TutorialMessage.blowingSeed)
        {
            tutorial.tutorialStep = (int)TutorialMessage.exitedLocation; //go back to the  garden screen
        }

        if (tutorial.tutorialStep == (int)TutorialMessage.blowingSeed)
        {
            map.locationButtons[(int)LocationID.garden].gameObject.SetActiveRecursively(true);
        }

        onMapScreen = true;

        //cash
        SetCash(PlayerPrefs.GetInt("Cash"));

        //xp and levels
        if (PlayerPrefs.HasKey("Level"))
        {
            SetLevel(PlayerPrefs.GetInt("Level"));
        }
        else
        {
            SetLevel(1);
        }
        // Runs after SetLevel because xpNeeded depends on playerLevel; SetXP then redraws the
        // label that SetLevel drew with the older target.
        CalculateXPToNextLevel();
        SetXP(PlayerPrefs.GetInt("XP"));

        //energy
        CalculateStartingEnergy();

        //seasons
        seasonsCompleted = PlayerPrefs.GetInt("SeasonsCompleted");
        // Matches the saved season name exactly; a missing or unrecognised string leaves
        // currentSeason as it was, which on first run is the enum's default.
        if (PlayerPrefs.GetString("CurrentSeason").Equals("Summer")) currentSeason = Season.summer;
        else if (PlayerPrefs.GetString("CurrentSeason").Equals("Autumn")) currentSeason = Season.autumn;
        else if (PlayerPrefs.GetString("CurrentSeason").Equals("Winter")) currentSeason = Season.winter;
        else if (PlayerPrefs.GetString("CurrentSeason").Equals("Spring")) currentSeason = Season.spring;

        //calculate forage points
        InitialiseLocations();


        // True when every location whose unlock level the player has reached is over quota;
        // locations not yet reached are ignored, and if none has been reached it also stays true.
        // For example, with only kitchen and garden open and both over quota, a new season begins.
        bool allLocked = true;
        for (int i = 0; i < locations.Length; i++)
        {
            if (playerLevel >= locationUnlockLevels[i] && !locations[i].IsAboveQuota())
            {
                allLocked = false;
            }
        }

        if (allLocked)  // all locations locked, so it's time to start a new season
        {
            // Saved totals are zeroed here and the in-memory ones at the end of this block, so the
            // next InitialiseLocations starts each location at 0.
            PlayerPrefs.SetInt("Kitchen Points", 0);
            PlayerPrefs.SetInt("Garden Points", 0);
            PlayerPrefs.SetInt("Hedgerow Points", 0);
            PlayerPrefs.SetInt("Orchard Points", 0);
            tutorial.RecieveMessage(TutorialMessage.changedSeason);

            //cycle to next season
            seasonsCompleted++;
            PlayerPrefs.SetInt("SeasonsCompleted", seasonsCompleted);
            // Only spring and summer alternate: spring becomes summer, and summer becomes spring
            // and bumps Year. For any other season currentSeason stays put and showingSeasonPopup
            // is not set, so the wait below does not block, though the popup still appears.
            if (currentSeason == Season.spring)
            {
                currentSeason = Season.summer;
                PlayerPrefs.SetString("CurrentSeason", "Summer");
                string randomDialogue;
                // Random.Range with int bounds excludes the upper one, so this picks 0 or 1 and
                // each clip has an even chance.
                if (UnityEngine.Random.Range(0, 2) == 0) randomDialogue = "audio_024"; else randomDialogue = "audio_028";
                // Stab plays the clip once through iTween on this object.
                iTween.Stab(gameObject, Resources.Load("Audio_Hugh/" + randomDialogue) as AudioClip, 0);
                showingSeasonPopup = true;
            }
            else if (currentSeason == Season.summer)
            {
                currentSeason = Season.spring;
                PlayerPrefs.SetString("CurrentSeason", "Spring");
                string randomDialogue;
                if (UnityEngine.Random.Range(0, 2) == 0) randomDialogue = "audio_027"; else randomDialogue = "audio_030";
                iTween.Stab(gameObject, Resources.Load("Audio_Hugh/" + randomDialogue) as AudioClip, 0);
                PlayerPrefs.SetInt("Year", PlayerPrefs.GetInt("Year") + 1);
                showingSeasonPopup = true;
            }
            SFX.instance.Woosh();
            // The label reads Year and CurrentSeason back from PlayerPrefs, so it shows the values
            // just saved.
            GameObject popupInstance = Instantiate(Resources.Load("Prefabs/SeasonPopup") as GameObject, new Vector3(0f, 0f, -1f), Quaternion.identity) as GameObject;
            popupInstance.transform.parent = map.centrePanel.transform;
            UILabel popupLabel = popupInstance.transform.Find("Label").GetComponent<UILabel>();
            popupLabel.text = "Year " + PlayerPrefs.GetInt("Year") + "\n" + PlayerPrefs.GetString("CurrentSeason");

            foreach (Location l in locations)
            {
                l.foragePoints = 0;
            }

        }

        // Polls every 0.25 s until the popup is dismissed, holding back the level check and map
        // animation until then.
        while (showingSeasonPopup)
        {
            yield return new WaitForSeconds(0.25f);
        }

        // CheckLevel may call LevelUp, which sets levelledUp and plays its own dialogue, so the
        // map greeting below is skipped in that case.
        CheckLevel();


        Debug.Log("levelled up? " + levelledUp);
        if (!levelledUp)
        {
            MapScreenDialogue();
        }

        //animate map screen in
        map.AnimateIn();

        // Built again because a season reset or level-up above may have changed the points, the
        // quota or which locations are open.
        InitialiseLocations();

        RefreshLevelLocks();

        // force a message, if the tutorial is still yet to finish
        CalculateForageQuota();
        Debug.Log("is tutorialstep <= 2? it is " + tutorial.tutorialStep);
        // On a tutorial step of 2 or less the opening popup is labelled Year 1 Spring whatever the
        // saved values, and pressedPlay reaches the tutorial only after that popup clears.
        if (tutorial.tutorialStep <= 2)
        {
            Debug.Log("so yes it is");
            showingSeasonPopup = true;
            SFX.instance.Woosh();
            GameObject popupInstance = Instantiate(Resources.Load("Prefabs/SeasonPopup") as GameObject, new Vector3(0f, 0f, -1f), Quaternion.identity) as GameObject;
            popupInstance.transform.parent = map.centrePanel.transform;
            UILabel popupLabel = popupInstance.transform.Find("Label").GetComponent<UILabel>();
            popupLabel.text = "Year 1\nSpring";
            while (showingSeasonPopup)
            {
                Debug.Log("waiting for season popup for next tutorial message");
                yield return new WaitForSeconds(0.1f);
            }
            tutorial.RecieveMessage(TutorialMessage.pressedPlay);


        }

    }

    /// <summary>
    /// Applies lock state to each map button. A location is greyed at 0.8 alpha, with its progress
    /// bar hidden and its collider off, when its Location is locked or the tutorial holds it shut.
    /// The array index doubles as the LocationID, so locations, locationButtons and
    /// lockOffProgressBars must share that order.
    /// </summary>
    private void RefreshLevelLocks()
    {
        for (int i = 0; i < locations.Length; i++)
        {
            map.locationButtons[i].gameObject.SetActive(true);

            // during the tutorial, keep the garden shut until its step, then force the player into the garden only
            bool lockedByTutorial = (i == (int)LocationID.garden && tutorial.tutorialActive && tutorial.tutorialStep < (int)TutorialMessage.finishedTutorial)
                || (i != (int)LocationID.garden && tutorial.tutorialActive && tutorial.tutorialStep == (int)TutorialMessage.finishedTutorial);


            if (locations[i].locked || lockedByTutorial)
            {
                map.locationButtons[i].color = new Color(0.5f, 0.5f, 0.5f, 0.8f);
                map.lockOffProgressBars[i].gameObject.SetActive(false);
                map.locationButtons[i].collider.enabled = false;
                continue;
            }

            map.locationButtons[i].color = Color.white;
            map.lockOffProgressBars[i].gameObject.SetActive(true);
            map.locationButtons[i].collider.enabled = true;

        }
    }

    /// <summary>
    /// Sets energy at start and on every pause or resume. With no saved timestamp it is a first
    /// run: energy becomes 110 and now is saved. Otherwise saved energy is loaded and one point is
    /// added per 180 seconds away, times energyBoost. For example, 900 s away gives 5 points, or 10
    /// with the booster. 400 s gives 2, and because RefillEnergy then saves now as the new
    /// timestamp, the leftover 40 s is dropped.
    /// </summary>
    private void CalculateStartingEnergy()
    {
        if (!PlayerPrefs.GetString("LastEnergyIncreaseTime").Equals(string.Empty))
        {
            if (PlayerPrefs.GetInt("EnteredLocation") == 1 && onMapScreen)
            {
                // EnteredLocation is still set when a location was entered and FinishGame never
                // ran, so the 20 energy spent on entry is given back once and the flag is cleared.
                // While the level is still open (a pause during play) nothing is given back.
                SetEnergy(PlayerPrefs.GetInt("Energy") + 20);
                PlayerPrefs.SetInt("EnteredLocation", 0);
            }
            else {
                SetEnergy(PlayerPrefs.GetInt("Energy"));
            }
            Debug.Log("start with " + energy + " energy");

            DateTime lastEnergyGainTime = new DateTime(long.Parse(PlayerPrefs.GetString("LastEnergyIncreaseTime")));
            long ticksSinceEnergyGain = DateTime.Now.Ticks - lastEnergyGainTime.Ticks;
            TimeSpan timeSinceEnergyGain = new TimeSpan(ticksSinceEnergyGain);

            // A clock that reads earlier than the saved time gives a negative span, which the
            // clamp turns into 0 energy.
            int energyToGain = Mathf.FloorToInt(
                            Mathf.Clamp((int)timeSinceEnergyGain.TotalSeconds, 0, int.MaxValue - 1)
                        );

            // Multiplies before dividing, so integer division comes last: 900 × 2 / 180 = 10.
            RefillEnergy(energyToGain * energyBoost / 180);
        }
        else
        {
            Debug.Log("start with " + 110 + " energy");
            energy = 110;
            PlayerPrefs.SetInt("Energy", 110);
            SetEnergy(110);
            PlayerPrefs.SetString("LastEnergyIncreaseTime", DateTime.Now.Ticks.ToString());
        }
    }

    /// <summary>
    /// Clamps to 0..110 and saves both the new energy and now as the last-gain time. It also
    /// restarts Update's 180 s timer, so any refill, even one of zero, postpones the next automatic
    /// point.
    /// </summary>
    public void RefillEnergy(int refillAmount)
    {
        //reset this so refill isn't always instant
        lastEnergyGainTime = Time.realtimeSinceStartup;
        SetEnergy(Mathf.Clamp(energy + refillAmount, 0, 110));


        PlayerPrefs.SetInt("Energy", energy);
        //remember when player last received energy so next time they play it can be calculated how long they have been away etc.
        PlayerPrefs.SetString("LastEnergyIncreaseTime", DateTime.Now.Ticks.ToString());
        Debug.Log("refill energy by " + refillAmount + " to " + energy);
    }

    /// <summary>
    /// Builds four Location records in LocationID order, each with its unlock level, the shared
    /// quota and its saved point total. CalculateForageQuota runs first and also updates the map's
    /// locks and bars, so map must exist before this is called.
    /// </summary>
    private void InitialiseLocations()
    {
        locations = new Location[4];
        float quota = CalculateForageQuota();
        locations[(int)LocationID.kitchen] = new Location("Kitchen", locationUnlockLevels[(int)LocationID.kitchen], quota, PlayerPrefs.GetInt("Kitchen Points"));
        locations[(int)LocationID.garden] = new Location("Garden", locationUnlockLevels[(int)LocationID.garden], quota, PlayerPrefs.GetInt("Garden Points"));
        locations[(int)LocationID.hedgerow] = new Location("Hedgerow", locationUnlockLevels[(int)LocationID.hedgerow], quota, PlayerPrefs.GetInt("Hedgerow Points"));
        locations[(int)LocationID.orchard] = new Location("Orchard", locationUnlockLevels[(int)LocationID.orchard], quota, PlayerPrefs.GetInt("Orchard Points"));
        foreach (Location location in locations)
        {
            location.IsBelowLevel(playerLevel);
            location.IsAboveQuota();
        }
    }

    /// <summary>
    /// Splits the XP needed for the next level across the open locations and adds 10%. Open
    /// locations are counted in tiers: 4 if the level reaches locationUnlockLevels[3], else 3 or 2
    /// by the lower entries, else 1. At level 1 with one open, 8500 / 1 × 1.1 = 9350; at level 3
    /// with two open, 11900 / 2 = 5950, and × 1.1 gives about 6545. The division is integer, so any
    /// remainder is dropped before scaling.
    /// </summary>
    private float CalculateForageQuota()
    {

        int xpRequired = CalculateXPToNextLevel();


        int activeLocations = 1;
        if (playerLevel >= locationUnlockLevels[3])
        {
            activeLocations = 4;
        }
        else if (playerLevel >= locationUnlockLevels[2])
        {
            activeLocations = 3;
        }
        else if (playerLevel >= locationUnlockLevels[1])
        {
            activeLocations = 2;
        }



        forageQuota = (xpRequired / activeLocations) * 1.1f;


        int kitchenPoints = PlayerPrefs.GetInt("Kitchen Points");
        int gardenPoints = PlayerPrefs.GetInt("Garden Points");
        int hedgerowPoints = PlayerPrefs.GetInt("Hedgerow Points");
        int orchardPoints = PlayerPrefs.GetInt("Orchard Points");

        Debug.Log("Kitchen: " + kitchenPoints + "/" + forageQuota + " allowed points");
        Debug.Log("Garden: " + gardenPoints + "/" + forageQuota + " allowed points");
        Debug.Log("Hedgerow: " + hedgerowPoints + "/" + forageQuota + " allowed points");
        Debug.Log("Orchard: " + orchardPoints + "/" + forageQuota + " allowed points");


        // A lock icon appears only when points exceed the quota strictly; kitchen and garden are
        // checked at any level, while orchard and hedgerow also need their unlock level.
        if (kitchenPoints > forageQuota)
        {
            map.locks[(int)LocationID.kitchen].gameObject.SetActive(true);
        }
        else
        {
            map.locks[(int)LocationID.kitchen].gameObject.SetActive(false);
        }

        if (gardenPoints > forageQuota)
        {
            map.locks[(int)LocationID.garden].gameObject.SetActive(true);

        }
        else
        {
            map.locks[(int)LocationID.garden].gameObject.SetActive(false);
        }

        if (orchardPoints > forageQuota && playerLevel >= locationUnlockLevels[(int)LocationID.orchard])
        {
            map.locks[(int)LocationID.orchard].gameObject.SetActive(true);

        }
        else
        {
            map.locks[(int)LocationID.orchard].gameObject.SetActive(false);
        }

        if (hedgerowPoints > forageQuota && playerLevel >= locationUnlockLevels[(int)LocationID.hedgerow])
        {
            map.locks[(int)LocationID.hedgerow].gameObject.SetActive(true);

        }
        else
        {
            map.locks[(int)LocationID.hedgerow].gameObject.SetActive(false);
        }

        // InverseLerp clamps to 0..1, so 4675 of a 9350 quota shows half full and anything over
        // quota shows full.
        map.lockOffProgressBars[(int)LocationID.kitchen].sliderValue = Mathf.InverseLerp(0, forageQuota, kitchenPoints);
        map.lockOffProgressBars[(int)LocationID.garden].sliderValue = Mathf.InverseLerp(0, forageQuota, gardenPoints);
        map.lockOffProgressBars[(int)LocationID.hedgerow].sliderValue = Mathf.InverseLerp(0, forageQuota, hedgerowPoints);
        map.lockOffProgressBars[(int)LocationID.orchard].sliderValue = Mathf.InverseLerp(0, forageQuota, orchardPoints);


        //calculate for the season progress bar, and rotate it depending on the season
        float combinedProgress = Mathf.Clamp(kitchenPoints, 0, forageQuota) + Mathf.Clamp(gardenPoints, 0, forageQuota)
                                + Mathf.Clamp(hedgerowPoints, 0, forageQuota) + Mathf.Clamp(orchardPoints, 0, forageQuota);
        // Each location's points are capped at the quota before summing, and the gauge fills at
        // most a quarter circle. With two open locations, a 6545 quota and points of 6545 and 0,
        // progress is 6545 / 13090 = 0.5 and fill 0.125. Points from locations not yet open still
        // add to the sum but not to the divisor.
        map.seasonProgressGauge.fillAmount = Mathf.Lerp(0, 0.25f, Mathf.InverseLerp(0, forageQuota * activeLocations, combinedProgress));
        // Rotates the quarter gauge by season, 90° for spring and 0° for summer; other seasons
        // keep the last rotation.
        if (currentSeason == Season.spring)
        {
            map.seasonProgressGauge.transform.eulerAngles = new Vector3(0, 0, 90);
        }
        else if (currentSeason == Season.summer)
        {
            map.seasonProgressGauge.transform.eulerAngles = new Vector3(0, 0, 0);
        }
        return forageQuota;

    }

    /// <summary>
    /// XP for the next level is floor((8000 + 2000 × level) × 0.85), giving 8500 at level 1, 10200
    /// at level 2 and 15300 at level 5; the result is also stored in xpNeeded.
    /// </summary>
    private int CalculateXPToNextLevel()
    {

        Debug.Log("at level " + playerLevel);
        xpNeeded = Mathf.FloorToInt((8000 + (2000 * playerLevel)) * 0.85f);
        Debug.Log("need " + xpNeeded);
        return xpNeeded;

    }

    private void StartTutorial()
    {
    }

    private void LogIn()
    {

    }

    /// <summary>
    /// Saves the level and redraws the label with the current playerXP and xpNeeded, which may
    /// still belong to the old level until CalculateXPToNextLevel and SetXP run.
    /// </summary>
    private void SetLevel(int newLevel)
    {
        playerLevel = newLevel;
        PlayerPrefs.SetInt("Level", playerLevel);
        map.levelLabel.text = "Level " + playerLevel + ": " + playerXP + "/" + xpNeeded;
    }

    /// <summary>
    /// Advances exactly one level, carrying surplus XP over: 9000 XP against 8500 needed leaves
    /// 500. It then animates +20 energy, capped at 110, over 3.5 s and opens the first location
    /// whose unlock level equals the new level. Last, it picks Hugh's dialogue, recomputes the XP
    /// target and rebuilds locations and locks.
    /// </summary>
    public void LevelUp()
    {

        // Subtracts using xpNeeded for the old level, so this must run before SetLevel and
        // CalculateXPToNextLevel change it.
        SetXP(playerXP - xpNeeded);
        levelledUp = true;
        tutorial.RecieveMessage(TutorialMessage.levelledUp);

        // Logged with the level being reached, since playerLevel is still the old one here.
        Analytics.Event("Level Up", new String[] { "level", (playerLevel + 1).ToString() });

        //level up refresh 20 of your energy
        iTween.ValueTo(gameObject, iTween.Hash("from", energy, "to", Mathf.Clamp(energy + 20, 0, 110), "time", 3.5f, "onupdate", "SetEnergy"));

        iTween.Stab(gameObject, water, 0);

        SetLevel(playerLevel + 1);

        //if now at the level where a location becomes unlocked, play the unlock sequence
        bool newLocationUnlocked = false;
        // Stops at the first match, so at most one unlock popup appears per level-up even if two
        // entries share a level.
        for (int i = 0; i < locationUnlockLevels.Length; i++)
        {

            if (locationUnlockLevels[i] == playerLevel)
            {
                newLocationUnlocked = true;
                StartCoroutine(UnlockPopup(i));
                Analytics.Event("Location Unlocked", new String[] { "location", i.ToString() });

                map.locationButtons[i].color = Color.white;
                map.lockOffProgressBars[i].gameObject.SetActive(true);
                map.locationButtons[i].collider.enabled = true;
                Debug.Log("enabled button " + i);
                break;
            }
        }

        HughExpression hughExpression;
        if (UnityEngine.Random.Range(0, 2) == 0) hughExpression = HughExpression.happy; else hughExpression = HughExpression.excited;
        if (!newLocationUnlocked)
        {
            // "audio_0" + Range(15, 18) yields audio_015, audio_016 or audio_017. No dialogue
            // plays here when a location other than the hedgerow opens.
            hugh.SpeakDialogue("audio_0" + UnityEngine.Random.Range(15, 18), hughExpression);
        }
        else if (playerLevel == locationUnlockLevels[(int)LocationID.hedgerow])
        {
            // if this is the level the hedgerow unlocks at
            showingSeasonPopup = true;
            // speak and animate a popup to say they have just unlocked the hedgrow!
            StartCoroutine(NewLocationDialogue());
        }


        // After SetLevel the target is recomputed for the new level, and SetXP redraws the label
        // with it.
        CalculateXPToNextLevel();
        SetXP(playerXP);


        InitialiseLocations();
        RefreshLevelLocks();

    }

    /// <summary>
    /// Waits in 0.1 s steps for showingSeasonPopup to clear, then queues two Hugh lines with the
    /// same expression: one of audio_015 to audio_017, then audio_014.
    /// </summary>
    private IEnumerator NewLocationDialogue()
    {
        Debug.Log("new location dialogue");
        while (showingSeasonPopup)
        {
            Debug.Log("Wait for popup before Hugh speaks");
            yield return new WaitForSeconds(0.1f);
        }
        Debug.Log("popup has gone");
        // random happy expression
        HughExpression randomExpression;
        if (UnityEngine.Random.Range(0, 2) == 0) randomExpression = HughExpression.happy; else randomExpression = HughExpression.excited;
        hugh.SpeakDialogue("audio_0" + UnityEngine.Random.Range(15, 18), randomExpression);
        hugh.SpeakDialogue("audio_014", randomExpression);
    }

    /// <summary>
    /// Yields a frame at a time while showingIAPPopup still refers to a live object; Unity treats a
    /// destroyed object as false, so dismissing the IAP popup releases this loop.
    /// </summary>
    private IEnumerator ShowNotificationPopup()
    {
        while (showingIAPPopup)
        {
            yield return null;
        }
        showingNotificationPopup = Instantiate(Resources.Load("Prefabs/NotificationPopup") as GameObject) as GameObject;
        showingNotificationPopup.transform.parent = transform;
        PlayerPrefs.SetInt("ShowedNotificationPopup", 1);
    }

    /// <summary>
    /// Waits for Hugh to stop blocking input, then shows the unlock popup named for the hedgerow or
    /// orchard, or with an empty label for any other index, and refreshes locations and map locks.
    /// </summary>
    private IEnumerator UnlockPopup(int i)
    {
        while (hugh.blockingInput)
        {
            Debug.Log("wait for hugh");
            yield return new WaitForSeconds(0.25f);
        }

        SFX.instance.Woosh();
        GameObject popupInstance = Instantiate(Resources.Load("Prefabs/YouHaveUnlockedPopup") as GameObject, new Vector3(0f, 0f, -1f), Quaternion.identity) as GameObject;
        popupInstance.transform.parent = map.centrePanel.transform;
        if (i == (int)LocationID.hedgerow)
        {
            popupInstance.transform.Find("Label").GetComponent<UILabel>().text = "Hedgerow";
        }
        else if (i == (int)LocationID.orchard)
        {
            popupInstance.transform.Find("Label").GetComponent<UILabel>().text = "Orchard";
        }
        else
        {
            popupInstance.transform.Find("Label").GetComponent<UILabel>().text = string.Empty;
        }

        locations[i].locked = false;
        InitialiseLocations();
        RefreshLevelLocks();

    }

    /// <summary>
    /// Keeps at most one generic popup: any previous one is destroyed before the CashMenuPopup
    /// prefab is reused with the new text.
    /// </summary>
    public void GenericPopup(string popupText)
    {
        SFX.instance.Woosh();
        if (lastGenericPopup) Destroy(lastGenericPopup);
        lastGenericPopup = Instantiate(Resources.Load("Prefabs/CashMenuPopup") as GameObject, new Vector3(0f, 0f, -5f), Quaternion.identity) as GameObject;
        lastGenericPopup.transform.parent = transform;
        lastGenericPopup.transform.Find("Label").GetComponent<UILabel>().text = popupText;
    }

    /// <summary>
    /// Unity calls this both on going to the background and on coming back. Each call applies
    /// regeneration for the time since the last saved gain and, when the map is showing, gives back
    /// a pending 20-energy entry cost. Going to the background also saves the floored play and
    /// dwell totals and forces PlayerPrefs.Save so they are written to disk.
    /// </summary>
    private void OnApplicationPause(bool inBackground)
    {
        CalculateStartingEnergy();

        if (inBackground)
        {
            Analytics.Event("Application Paused", new String[] { "dwell time", Mathf.FloorToInt(dwellTime).ToString(), "play time", Mathf.FloorToInt(playTime).ToString() });
            PlayerPrefs.SetFloat("cumulativePlayTime", Mathf.FloorToInt(playTime));
            PlayerPrefs.SetFloat("cumulativeDwellTime", Mathf.FloorToInt(dwellTime));
            PlayerPrefs.Save();
        }
        else
        {
            Analytics.Event("Application Unpaused", new String[] { "dwell time", Mathf.FloorToInt(dwellTime).ToString(), "play time", Mathf.FloorToInt(playTime).ToString() });
        }

    }

    /// <summary>
    /// Same saving as a background pause, with a quit event instead.
    /// </summary>
    void OnApplicationQuit()
    {
        Analytics.Event("Application Quit", new String[] { "dwell time", Mathf.FloorToInt(dwellTime).ToString(), "play time", Mathf.FloorToInt(playTime).ToString() });
        PlayerPrefs.SetFloat("cumulativePlayTime", Mathf.FloorToInt(playTime));
        PlayerPrefs.SetFloat("cumulativeDwellTime", Mathf.FloorToInt(dwellTime));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Each frame this grows dwellTime, follows landscape orientation and grants energyBoost points
    /// whenever 180 real seconds have passed since the last gain. It redraws the three bars when a
    /// map exists. At 110 the refill still fires and clamps, restarting the 180 s wait.
    /// </summary>
    private void Update()
    {
        dwellTime += Time.deltaTime;
        ChangeOrientation();

        if (Time.realtimeSinceStartup >= lastEnergyGainTime + 180)
        {
            RefillEnergy(1 * energyBoost);
        }

        //update the energy, level and cash bars
        if (map != null)
        {

            // Bars are normalised as energy over 110, XP over the current target and cash over
            // 1000; InverseLerp clamps, so 1500 credits shows a full bar.
            map.energyBar.sliderValue = Mathf.InverseLerp(0, 110, energy);
            map.levelBar.sliderValue = Mathf.InverseLerp(0, xpNeeded, playerXP);
            map.cashBar.sliderValue = Mathf.InverseLerp(0, 1000, cash);


        }



    }

    /// <summary>
    /// After Hugh stops blocking input, the first ever shortage offers the free-energy popup
    /// instead. Later ones replace any open energy popup with a new one that grows from near-zero
    /// scale with an elastic ease over 0.5 s.
    /// </summary>
    private IEnumerator GetEnergyPopup()
    {
        while (hugh.blockingInput)
        {
            yield return new WaitForSeconds(0.25f);
        }

        SFX.instance.Woosh();

        if (PlayerPrefs.GetInt("RecievedFreeEnergy") == 0)
        {
            yield return StartCoroutine(FreeEnergyPopup());
        }
        else
        {
            tutorial.RecieveMessage(TutorialMessage.usedEnergy);
            if (energyPopupInstance)
            {
                Destroy(energyPopupInstance);
            }
            GameObject getEnergyPopup = Resources.Load("Prefabs/GetEnergyPopup") as GameObject;
            energyPopupInstance = Instantiate(getEnergyPopup, new Vector3(0f, 0f, 6f), Quaternion.identity) as GameObject;
            energyPopupInstance.transform.parent = map.centrePanel.transform;
            energyPopupInstance.transform.localScale = getEnergyPopup.transform.localScale;
            energyPopupInstance.transform.localPosition = new Vector3(0, 0, -10);
            iTween.ScaleFrom(energyPopupInstance, iTween.Hash("scale", Vector3.one * 0.00001f, "time", 0.5f, "easetype", iTween.EaseType.easeOutElastic));
        }

    }

    /// <summary>
    /// The flag is saved before waiting on Hugh, so the free offer counts as given as soon as this
    /// starts.
    /// </summary>
    private IEnumerator FreeEnergyPopup()
    {
        tutorial.RecieveMessage(TutorialMessage.freeEnergy);

        PlayerPrefs.SetInt("RecievedFreeEnergy", 1);
        while (hugh.blockingInput)
        {
            yield return new WaitForSeconds(0.25f);
        }
        SFX.instance.Click();
        Instantiate(Resources.Load("Prefabs/FreeEnergyPopup") as GameObject);

    }

    /// <summary>
    /// Ignored while entry is locked or off the map. It records the chosen location, then checks in
    /// order. A location over quota shows the nothing-left popup; otherwise, below 20 energy, the
    /// energy popup opens. Otherwise 20 energy is animated away over 1 s, 20 particles fly from the
    /// energy bar to the button and SpawnGame starts after 2 s. Both failure cases are logged to
    /// Analytics with energy, location and season.
    /// </summary>
    public void EnterLocation(int locationNumber)
    {
        if (lockingLocationEntry || !onMapScreen) return;

        if (locationNumber == (int)LocationID.kitchen) // kitchen
        {
            tutorial.RecieveMessage(TutorialMessage.pressedKitchen);
            PlayerPrefs.SetString("PreviousLocation", "Kitchen");
        }
        else if (locationNumber == (int)LocationID.garden) // garden
        {
            PlayerPrefs.SetString("PreviousLocation", "Garden");
        }

        else if (locationNumber == (int)LocationID.orchard) // orchard
        {
            PlayerPrefs.SetString("PreviousLocation", "Orchard");
        }

        else if (locationNumber == (int)LocationID.hedgerow) // hedgerow
        {
            PlayerPrefs.SetString("PreviousLocation", "Hedgerow");
        }


        // Indexes by locationNumber directly, so it must be a valid LocationID.
        Location location = locations[locationNumber];
        if (location.IsAboveQuota())
        {
            SFX.instance.Woosh();
            GameObject nothingLeftPrefab = Resources.Load("Prefabs/NothingLeftPopup") as GameObject;
            GameObject nothingLeftPopup = Instantiate(nothingLeftPrefab, new Vector3(0f, 0f, 6f), Quaternion.identity) as GameObject;
            nothingLeftPopup.transform.parent = map.centrePanel.transform;
            nothingLeftPopup.transform.localScale = nothingLeftPrefab.transform.localScale;
            nothingLeftPopup.transform.localPosition = new Vector3(0, 0, -10);

            Analytics.Event("Start Level Fail Quota",
                               new String[]{
                                "energy" , energy.ToString(),
                                "location",locationNumber.ToString(),
                                "season",currentSeason.ToString()
                            });

        }
        else if (energy < 20)
        {
            StartCoroutine(GetEnergyPopup());
            Analytics.Event("Start Level Fail Energy",
                          new String[]{
                                "energy" , energy.ToString(),
                                "location",locationNumber.ToString(),
                                "season",currentSeason.ToString()
                            });
        }
        else
        {

            //reduce energy

            iTween.ValueTo(gameObject,
                iTween.Hash("from", energy, "to", energy - 20, "time", 1, "onupdate", "SetEnergy"));

            //animate the energy leaving the energy bar into the game
            Vector3[] path = new Vector3[3];
            // Builds a three-point curve. It starts at the energy bar and ends at the button, each
            // moved one unit along -z, and the midpoint is nudged down and left by 0.05 and 0.02
            // further along z so the path arcs.
            path[0] = map.energyBar.gameObject.transform.position - Vector3.forward;
            path[2] = map.locationButtons[locationNumber].gameObject.transform.position - Vector3.forward;
            path[1] = Vector3.Lerp(path[0], path[2], 0.5f) - new Vector3(0.05f, 0.05f, -0.02f);
            // Start delays step by 0.05 s, from 0 for the first particle to 0.95 s for the last.
            for (int i = 0; i < 20; i++)
            {
                AnimatedResource resource = (Instantiate(Resources.Load("Prefabs/AnimatedResource") as GameObject, path[0], Quaternion.Euler(90, -180f, -2)) as GameObject).GetComponent<AnimatedResource>();
                resource.Animate(path, 0.05f * i);
            }

            //latency added so that the loading screen doesn't pop in too fast
            StartCoroutine(SpawnGame(locationNumber, 2.0f, true));
            Music.instance.Stop();
            iTween.Stab(gameObject, footsteps, 0);
            // Cleared by FinishGame. If that never runs, CalculateStartingEnergy refunds the 20 on
            // the next start, or on a pause once the map is back.
            PlayerPrefs.SetInt("EnteredLocation", 1);

        }




    }

    /// <summary>
    /// Releases the map's background, the four location button textures and the first lock's
    /// texture just before SpawnGame destroys the map.
    /// </summary>
    private void UnloadTextures()
    {
        Resources.UnloadAsset(map.background.mainTexture);
        Resources.UnloadAsset(map.locationButtons[0].mainTexture);
        Resources.UnloadAsset(map.locationButtons[1].mainTexture);
        Resources.UnloadAsset(map.locationButtons[2].mainTexture);
        Resources.UnloadAsset(map.locationButtons[3].mainTexture);
        Resources.UnloadAsset(map.locks[0].mainTexture);
    }


    /// <summary>
    /// Also the onupdate target of iTween energy animations, so during one it writes PlayerPrefs on
    /// each update; the label is skipped when no map exists.
    /// </summary>
    public void SetEnergy(int newEnergy)
    {
        energy = newEnergy;
        PlayerPrefs.SetInt("Energy", energy);
        if (map != null)
        {
            map.energyLabel.text = "Energy: " + energy + "/110";
        }
    }

    /// <summary>
    /// Shows the loader if asked and leaves the map state at once. After the delay it builds the
    /// HiddenObjectGame under the UI camera, hands it Hugh and the tutorial, and calls Initialise
    /// before PopulateItems. Only after PopulateItems' result has been yielded does it unload the
    /// map textures, destroy the map and remove the loader.
    /// </summary>
    public IEnumerator SpawnGame(int locationNumber, float delay, bool showLoader)
    {
        Debug.Log("spawn game");
        if (showLoader)
        {
            loader = Instantiate(loadingScreenPrefab) as GameObject;
            loader.transform.parent = transform;
            loadingALocation = true;
        }
        // Cleared before the delay, so a second press during it is ignored by EnterLocation.
        onMapScreen = false;
        yield return new WaitForSeconds(delay);
        hugh.AnimateOut();
        HiddenObjectGame hiddenObjectGame = (Instantiate(Resources.Load("Prefabs/HiddenObjectGame") as GameObject) as GameObject).GetComponent<HiddenObjectGame>();
        hiddenObjectGame.transform.parent = uiCam;
        hiddenObjectGame.hugh = hugh;
        hiddenObjectGame.tutorial = tutorial;
        hiddenObjectGame.Initialise();
        yield return hiddenObjectGame.PopulateItems(currentSeason, locationNumber, playerLevel);

        UnloadTextures();
        Destroy(map.gameObject);

        if (showLoader)
        {
            Destroy(loader);
            loadingALocation = false;

        }

    }

    /// <summary>
    /// Shows the asset-bundle error popup, grows it in over 0.5 s, holds it for 4 s, shrinks it
    /// over 0.5 s and destroys it.
    /// </summary>
    private IEnumerator ShowAssetBundleError()
    {
        SFX.instance.Woosh();
        GameObject popup = Instantiate(Resources.Load("Prefabs/AssetBundleErrorPopup") as GameObject) as GameObject;
        popup.transform.parent = transform;
        iTween.ScaleFrom(popup, iTween.Hash("scale", Vector3.one * 0.00001f, "time", 0.5f, "easetype", iTween.EaseType.easeOutElastic));
        yield return new WaitForSeconds(4.0f);
        iTween.ScaleTo(popup, iTween.Hash("scale", Vector3.one * 0.00001f, "time", 0.5f, "easetype", iTween.EaseType.easeOutElastic));
        yield return new WaitForSeconds(0.5f);
        Destroy(popup);
    }

    /// <summary>
    /// Animates playerXP to playerXP + xpGain over 1 s through SetXP, and Invoke runs CheckLevel
    /// 0.5 s later, which compares whatever playerXP the animation has reached by then.
    /// </summary>
    private void GainXP(int xpGain)
    {
        CalculateXPToNextLevel();
        Debug.Log("gain " + xpGain + " xp");
        iTween.ValueTo(gameObject,
                        iTween.Hash("from", playerXP, "to", playerXP + xpGain, "time", 1, "onupdate", "SetXP")
                        );

        //only check for a level need one second after xp has animated in. this is just so achievement and level up screens aren't overlapping
        Invoke("CheckLevel", 0.5f);
    }

    /// <summary>
    /// Saves and redraws without a null check, so map must exist when this runs.
    /// </summary>
    public void SetXP(int newXP)
    {
        playerXP = newXP;
        PlayerPrefs.SetInt("XP", playerXP);
        map.levelLabel.text = "Level " + playerLevel + ": " + playerXP + "/" + xpNeeded;
    }

    /// <summary>
    /// Animates cash to cash + cashGain over 3.5 s through SetCash; a negative amount spends, as
    /// UnlockPreviousLocation does with -10. spendingCash stays true until GainCashComplete runs.
    /// </summary>
    public void GainCash(int cashGain)
    {
        spendingCash = true;
        iTween.ValueTo(
                    gameObject,
                    iTween.Hash(
                                    "from", cash,
                                    "to", cash + cashGain,
                                    "time", 3.5f,
                                    "onupdate", "SetCash",
                                    "oncomplete", "GainCashComplete"
                                )
                    );
        iTween.Stab(gameObject, water, 0);
    }

    private void GainCashComplete()
    {
        spendingCash = false;
    }

    /// <summary>
    /// Saves on each call, including every iTween update.
    /// </summary>
    public void SetCash(int newCash)
    {
        cash = newCash;
        PlayerPrefs.SetInt("Cash", cash);
        map.cashLabel.text = "Credits: " + cash;
    }

    /// <summary>
    /// Calls LevelUp at most once, so XP enough for two levels needs another check.
    /// </summary>
    public void CheckLevel()
    {
        CalculateXPToNextLevel();
        Debug.Log("check level up. playerxp = " + playerXP + " and xpneeded is " + xpNeeded);
        //if has enough XP to level up, level up
        if (playerXP >= xpNeeded)
        {
            Debug.Log("should level up");
            LevelUp();
        }

    }

    /// <summary>
    /// Called when a location run ends. It clears the pending-refund flag first, adds xpGain to
    /// that location's forage points and saves them floored, and recreates the map if it was
    /// destroyed. It then adds the same xpGain to XP without animation, counts the forage for ads
    /// and reruns InitialCalculations, which handles season changes and level-ups.
    /// </summary>
    public void FinishGame(int locationNumber, int xpGain)
    {
        PlayerPrefs.SetInt("EnteredLocation", 0);
        // Out-of-range numbers skip the points update but still award XP.
        if (locationNumber < locations.Length)
        {
            locations[locationNumber].foragePoints += xpGain;
        }

        if (locationNumber == (int)LocationID.kitchen) // kitchen
        {
            PlayerPrefs.SetInt("Kitchen Points", Mathf.FloorToInt(locations[(int)LocationID.kitchen].foragePoints));
        }
        else if (locationNumber == (int)LocationID.garden) // garden
        {
            PlayerPrefs.SetInt("Garden Points", Mathf.FloorToInt(locations[(int)LocationID.garden].foragePoints));
        }
        else if (locationNumber == (int)LocationID.hedgerow) // hedgerow
        {
            PlayerPrefs.SetInt("Hedgerow Points", Mathf.FloorToInt(locations[(int)LocationID.hedgerow].foragePoints));
        }
        else if (locationNumber == (int)LocationID.orchard) // orchard
        {
            PlayerPrefs.SetInt("Orchard Points", Mathf.FloorToInt(locations[(int)LocationID.orchard].foragePoints));
        }

        tutorial.RecieveMessage(TutorialMessage.finishedGame);

        //sort out the map prefab
        if (!map)
        {
            map = (Instantiate(Resources.Load("Prefabs/MapMenu") as GameObject) as GameObject).GetComponent<MapScreen>();
            map.transform.parent = transform;
        }

        // Reset so the map greeting in InitialCalculations depends only on a level-up in this
        // pass.
        levelledUp = false;
        Debug.Log("gain " + xpGain + " xp");
        SetXP(playerXP + xpGain);

        int forageCount = PlayerPrefs.GetInt("ForageCount");
        forageCount++;
        // forageCount is incremented before the test, so the interstitial shows on the 5th, 10th,
        // 15th run and so on.
        if (forageCount % 5 == 0)
        {
            // show an interstitial every 5 times
            ChartboostAndroid.showInterstitial(null);
        }
        PlayerPrefs.SetInt("ForageCount", forageCount);

        StartCoroutine(InitialCalculations());

    }

    /// <summary>
    /// Plays one of audio_041 to audio_045 once the tutorial has reached messageEnergy.
    /// </summary>
    private void MapScreenDialogue()
    {
        if (tutorial.tutorialStep >= (int)TutorialMessage.messageEnergy)
        {
            // random happy expression
            HughExpression randomExpression;
            if (UnityEngine.Random.Range(0, 2) == 0) randomExpression = HughExpression.happy; else randomExpression = HughExpression.excited;
            hugh.SpeakDialogue("audio_0" + UnityEngine.Random.Range(41, 46), randomExpression);
        }
    }


    /// <summary>
    /// Only the two landscape device orientations change the screen; portrait, face-up and unknown
    /// readings leave it as it is.
    /// </summary>
    private void ChangeOrientation()
    {
        if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
            Screen.orientation = ScreenOrientation.LandscapeRight;
    }

    /// <summary>
    /// Each call instantiates a new cash menu under this object and logs the event.
    /// </summary>
    public void OpenCashMenu()
    {
        //tell the tutorial the player has opened the menu
        tutorial.RecieveMessage(TutorialMessage.openedCashMenu);
        GameObject cashMenu = Instantiate(Resources.Load("Prefabs/CashMenu") as GameObject) as GameObject;
        cashMenu.transform.parent = transform;
        Analytics.Event("Cash Menu Opened");
    }

    /// <summary>
    /// Only one registration popup at a time; SFX.instance is checked first and the sound is
    /// skipped when it is missing.
    /// </summary>
    public void ShowRegistrationPopup()
    {
        if (!registerPopupInstance)
        {
            if (SFX.instance)
            {
                SFX.instance.Woosh();
            }
            registerPopupInstance = Instantiate(Resources.Load("Prefabs/RegisterPopup")) as GameObject;
            registerPopupInstance.transform.parent = transform;
        }
    }

    /// <summary>
    /// Passes null for the custom yes and no labels.
    /// </summary>
    public void SharePopup(string title, Texture2D picture, Action<string, object> callback)
    {
        SharePopup(title, picture, callback, null, null);
    }

    /// <summary>
    /// Opens at most one share popup; a null or empty title is replaced by the default text before
    /// Initialise.
    /// </summary>
    public void SharePopup(string title, Texture2D picture, Action<string, object> callback, string yes, string no)
    {
        if (!facebookSharePopupInstance)
        {
            if (SFX.instance)
            {
                SFX.instance.Woosh();
            }
            string titleString = title;
            if (string.IsNullOrEmpty(titleString)) titleString = "I am playing Meadow Kitchen: Get Foraging!";
            facebookSharePopupInstance = (Instantiate(Resources.Load("Prefabs/FacebookSharePopup")) as GameObject).GetComponent<FacebookSharePopup>();
            facebookSharePopupInstance.Initialise(titleString, picture, callback, yes, no);
        }
    }

    public void OpenRegistration()
    {
        Analytics.Event("Register URL Opened");
        C4Registration.OpenRegistration();
    }

    /// <summary>
    /// Reads the saved points against the last computed forageQuota and uses &gt;=, so a location
    /// exactly at quota counts here, unlike the strict test that draws lock icons. Unlock levels
    /// are ignored, and while forageQuota is still 0 any location counts.
    /// </summary>
    public bool AnyLocationIsLocked()
    {
        if (PlayerPrefs.GetInt("Kitchen Points") >= forageQuota
            || PlayerPrefs.GetInt("Garden Points") >= forageQuota
            || PlayerPrefs.GetInt("Orchard Points") >= forageQuota
            || PlayerPrefs.GetInt("Hedgerow Points") >= forageQuota)
        {
            return true;
        }
        return false;

    }

    // IAP Stuff!
    public void Buy20Energy()
    {
        // Adds 20 energy over 3.5 s through SetEnergy and locks location entry for the same 3.5 s,
        // so EnterLocation does nothing while the value is climbing.
        lastPurchaseTime = Time.timeSinceLevelLoad;
        iTween.ValueTo(gameObject, iTween.Hash("from", energy, "to", energy + 20, "time", 3.5f, "onupdate", "SetEnergy"));
        Debug.Log("increase energy from " + energy + " to " + (energy + 20));
        iTween.Stab(gameObject, water, 0);
        LockLocationEntry(3.5f);
    }

    public void BuyMaxEnergy()
    {
        // Animates to exactly 110 over 3.5 s and locks entry for that time.
        lastPurchaseTime = Time.timeSinceLevelLoad;
        iTween.ValueTo(gameObject, iTween.Hash("from", energy, "to", 110, "time", 3.5f, "onupdate", "SetEnergy"));
        Debug.Log("increase energy from " + energy + " to 110");
        iTween.Stab(gameObject, water, 0);
        LockLocationEntry(3.5f);
    }

    public void UnlockPreviousLocation(string loc)
    {
        // Spends 10 credits and zeroes the saved points for loc, which must be one of the key
        // prefixes Kitchen, Garden, Hedgerow or Orchard, then rebuilds locations and locks so that
        // location opens again.
        GainCash(-10);
        lastPurchaseTime = Time.timeSinceLevelLoad;
        PlayerPrefs.SetInt(loc + " Points", 0);
        Debug.Log("unlock " + loc);
        GenericPopup("Unlocked " + loc);
        InitialiseLocations();
        RefreshLevelLocks();
    }

    public void BuyHintBooster()
    {
        // Saves the flag at once with PlayerPrefs.Save.
        lastPurchaseTime = Time.timeSinceLevelLoad;
        PlayerPrefs.SetInt("PurchasedHintBooster", 1);
        Debug.Log("got hint booster");
        PlayerPrefs.Save();
    }

    public void BuyEnergyBooster()
    {
        // Doubles regeneration from now on, saves the flag that Start reads and punches the x2
        // badge.
        lastPurchaseTime = Time.timeSinceLevelLoad;
        PlayerPrefs.SetInt("PurchasedEnergyBooster", 1);
        energyBoost = 2;
        Debug.Log("got energy booster");
        PlayerPrefs.Save();
        map.x2.SetActive(true);
        iTween.PunchScale(map.x2, new Vector3(2f, 2f, 2f), 0.5f);
    }

    public bool AlreadyPurchased(ProductType pt)
    {
        // The location unlock counts as already owned when no location is at quota, since then
        // there is nothing to unlock; unrecognised products return false.
        if (pt == ProductType.ENERGY_BOOSTER)
        {
            return PlayerPrefs.GetInt("PurchasedEnergyBooster", 0) == 1;
        }

        if (pt == ProductType.HINT_BOOSTER)
        {
            return PlayerPrefs.GetInt("PurchasedHintBooster", 0) == 1;
        }

        if (pt == ProductType.LOCATION_UNLOCK)
        {
            return !AnyLocationIsLocked();
        }
        return false;
    }

    public void LockLocationEntry(float duration)
    {
        // Invoke works by method name. A second call before the first ends schedules another
        // clear, and the earlier one still clears the flag at its own time.
        lockingLocationEntry = true;
        Invoke("UnlockLocationEntry", duration);
    }

    private void UnlockLocationEntry()
    {
        lockingLocationEntry = false;
    }
}
