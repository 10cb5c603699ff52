/*
 * Runs one round of a timed hidden-object search. PopulateItems loads the location's backgrounds,
 * weather and ambience, and builds item and recipe tables from CSV text in Resources. Update then
 * steps through the start and find popups, a press-and-hold magnifier, the hint meter, reminders,
 * and click raycasts against scene items. Each correct click in CheckClick scores, resets the
 * per-item timer and starts GetNewWord to refill that word box. When itemsFound reaches
 * itemsNeededToWin, Win and ShowScoreScreen total the bonuses and set scrapbook and recipe flags
 * in PlayerPrefs, and EndLevel passes the score to Main and destroys this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class HiddenObjectGame : MonoBehaviour {
	
	
	
	public GameObject centralScene;
	public GameObject backgroundParent;
	
	int numberOfDisplayedOptions = 6;
	public GameObject startButton;
	public GameObject fullScreenButton;
	/// <summary>
	/// Shows the fraction of the per-item time left; Update sets it every frame while the timer
	/// runs.
	/// </summary>
	public UISlider timeBar;
	/// <summary>
	/// Shows hintMeter, and its game object is also the raycast target that requests a hint.
	/// </summary>
	public UISlider hintBar;
	/// <summary>
	/// Parallel to textBoxLabels and indexed by SearchOption.number; GetNewWord shrinks, regrows or
	/// hides the box at that index.
	/// </summary>
	public GameObject[] textBoxes;
	public UILabel[] textBoxLabels;
	public AudioClip correctAnswerSound;
	public AudioClip scoreSound;
	public GameObject slowDownPrefab;
	public GameObject circlePrefab;
	public GameObject findItemPrefab;
	
	
	
	
	private GameObject findItemPopup;
	private GameObject findRecipePopup;
	
	
	
	private ScoreScreen scoreScript;
	/// <summary>
	/// Rows of the ingredient CSV that match the current location and season, rebuilt on each
	/// PopulateItems call.
	/// </summary>
	private List<ItemType> itemList;
	
	
	
	
	
	
	/// <summary>
	/// An entry with correctAnswer set is a word shown in a box; CheckClick compares clicked
	/// rigidbody names against these entries.
	/// </summary>
	private SearchOption[] itemsToFind;
	private List<Recipe> recipeList;
	
	
	
	
	
	public int location;
	public string locationName;
	public Season currentSeason;
	/// <summary>
	/// Gates the timer, hint meter, win check and item clicks in Update; Win clears it, so Win runs
	/// only once per round.
	/// </summary>
	private bool startedGame = false;
	private bool finishedGame = false;
	private int itemsFound = 0;
	
	/// <summary>
	/// Raw score during play, 1000 per find; ShowScoreScreen replaces it with the total that
	/// includes bonuses.
	/// </summary>
	public float score;
	
	private bool scoreScreen = false;
	/// <summary>
	/// Counts down from 3.3 on the score screen and drives displayScore.
	/// </summary>
	private float displayTimer = 0f;
	private int displayScore = 0;
	
	private int existingEasyItems = 0;
	private int existingMediumItems = 0;
	private int existingHardItems = 0;
	/// <summary>
	/// Seconds allowed per item; timer goes back to this value on each find.
	/// </summary>
	private float initialTime = 10f;
	private int itemsNeededToWin = 5;
	/// <summary>
	/// Seconds left for the current item; it runs down only while the game is started and hugh is
	/// not blocking input.
	/// </summary>
	private float timer;
	/// <summary>
	/// Total seconds of play, used for the overall time bonus on the score screen.
	/// </summary>
	private float overallTimer = 0;
	
	/// <summary>
	/// Sum of floor(timer * 100) taken at each find.
	/// </summary>
	private int timeBonus = 0;
	
	public Transform hintCircle;
	/// <summary>
	/// Fills from 0 to 1 during play; once full it stays at 1 until CancelHighlight sets it back to
	/// 0.
	/// </summary>
	public float hintMeter = 0f;
	public bool readyToHighlight = false;
	public bool highlightActive = false;
	public int hintsUsed=0;
	private SearchOption foundOption;
	
	/// <summary>
	/// Misses since the last reset; ResetRapidClickCount clears it every 2 s, so three misses
	/// within one window trigger the freeze.
	/// </summary>
	private int rapidClickCount = 0;
	/// <summary>
	/// While positive, CheckClick rejects every click and misses are not counted; RapidClickPopup
	/// sets it to 4.
	/// </summary>
	private float rapidClickFreezeTimer = 0;
	public UILabel scoreLabel;
	/// <summary>
	/// When set, finding an object named after this item's word writes its FoundItem flag, which
	/// ShowScoreScreen reads.
	/// </summary>
	private ItemType itemForScrapbook;
	private ItemType itemForRecipe;
	private Recipe recipeToTarget;
	public bool foundRecipeIngredient = false;
	public Hugh hugh;
	public Tutorial tutorial;
	/// <summary>
	/// CheckClick ignores clicks that come within 0.25 s of this time.
	/// </summary>
	private float lastSelectionTime;
	/// <summary>
	/// Floating labels are limited to one every 0.25 s from this time.
	/// </summary>
	private float lastFloatingTextTime;
	
	private int maxPlaythroughCount=18;
	/// <summary>
	/// Win increments this and stores it under the per-location playthrough key.
	/// </summary>
	private int playthroughNumber=0;
	public bool spawnAllItems=false;
	
	public UILabel locationTitleLabel;
	
	public GameObject magnifyingGlassPrefab;
	public GameObject currentMagnifier;
	
	/// <summary>
	/// Seconds the mouse button has been held; at 0.5 a magnifier spawns.
	/// </summary>
	float pressTimer=0f;
	public bool spawnedMagnifier=false;
	
	/// <summary>
	/// Update checks this flag before showingFindPopup and showingStartButton, so at most one of
	/// those popups handles a given click.
	/// </summary>
	private bool showingRecipePopup=false;
	private bool showingFindPopup=false;
	private bool showingStartButton=false;
	public bool showingScrapbook=false;
	public UITexture background;
	public UITexture backgroundBack;
	public UITexture backgroundMid;
	public UITexture backgroundFront;
	public UITexture grungeLayer;
	public UITexture shadowLayer;
	public UITexture rainLayer;
	public Texture2D rainFrame1;
	public Texture2D rainFrame2;
	/// <summary>
	/// Takes the values 1 and 2; each Rain call shows that frame and flips the value.
	/// </summary>
	int rainFrame=1;
	
	public GameObject popupLabel;
	public GameObject popupLabelRed;
	
	/// <summary>
	/// Refreshed on every frame when input is blocked; a click within 0.5 s after that is ignored.
	/// </summary>
	private float lastClickBlockTime;
	
	public AudioSource ambience;
	
	/// <summary>
	/// Seconds since the last find or reminder; drives the magnifier reminders in Update.
	/// </summary>
	public float searchTimer=0;
	/// <summary>
	/// ShowRecipeUnlockPopup waits until another caller clears this flag.
	/// </summary>
	public bool waitingToShowRecipe=false;
	public UILabel hintLabel;
	
	bool hughHasAppeared = false;
	private int magnifierReminders=0;
	private bool alreadyHeardMagnifierReminder=false;
	/// <summary>
	/// Multiplies the hint fill rate: 1 by default, 2 when the hint booster purchase flag is set.
	/// </summary>
	private int hintBoost=1;
	/// <summary>
	/// Captured in Start before any tween; GetNewWord grows labels back to this scale after
	/// shrinking them.
	/// </summary>
	private Vector3 labelLocalScale;
	private Vector3 boxLocalScale;
	private List<UIAtlas> atlasList;
	
	/// <summary>
	/// Time.time when PopulateItems finished; Win reports the whole seconds elapsed since then.
	/// </summary>
	private float levelStartTime;
	private RecipeUnlockPopup recipeUnlockPopup;
	public RecipeUnlockPopup recipeUnlockPopupPrefab;	
	
	Vector2 lastPointClicked=Vector2.zero;
	void Start () {
		
		// The box and label scales are read from the first entries before any animation changes
		// them.
		labelLocalScale = textBoxLabels[0].transform.localScale;
		boxLocalScale = textBoxes[0].transform.localScale;
		
		
		// A tutorial sitting at step 4, 5 or 6 is set back to step 2 and told again that the game
		// started.
		if(tutorial.tutorialStep==4 || tutorial.tutorialStep==5 || tutorial.tutorialStep==6) {
			tutorial.tutorialStep=2;
			tutorial.RecieveMessage(TutorialMessage.startedGame);
			
		}
		if(PlayerPrefs.GetInt("PurchasedHintBooster")==1) {
			hintBoost=2;
			hintLabel.text = "Hint x2";
		}
		
		// Calls ResetRapidClickCount at 2 s and then every 2 s after that.
		InvokeRepeating("ResetRapidClickCount", 2.0f, 2.0f);
		
		// From this line on, tutorial refers to the main camera's component; the lines above used
		// the reference assigned to the field.
		tutorial = Camera.main.GetComponent<Tutorial>();
		StartCoroutine(SpawnItems());
		if(tutorial.tutorialActive) {
			tutorial.gameInstance=this;
			if(tutorial.tutorialStep<8) {
				// Before tutorial step 8, both bars lose their Foreground children, so they show
				// no fill.
				Destroy(hintBar.transform.Find("Foreground").gameObject);
				Destroy(timeBar.transform.Find("Foreground").gameObject);
			}
		}
	}

	/// <summary>
	/// Resets round flags, timers and hint state, and restores both buttons to full size, because
	/// their dismiss tweens shrink them almost to zero.
	/// </summary>
	public void Initialise() {
		startedGame = false;
		finishedGame = false;
		itemsFound = 0;
		
		scoreScreen = false;
		displayTimer = 0f;
		displayScore = 0;
		
		overallTimer = 0f;
		
		hintMeter = 0f;
		readyToHighlight = false;
		highlightActive = false;
		hintsUsed=0;
		
		startButton.transform.localScale = new Vector3(512f, 256f, 1);
		fullScreenButton.transform.localScale = new Vector3(512f, 32f, 1);
	}
	
	
	
	
	void ResetRapidClickCount() {
		rapidClickCount = 0;	
	}
	
	/// <summary>
	/// Any location ID other than the four listed leaves the title empty.
	/// </summary>
	void SetTitle(int loc) {
		string title = string.Empty;
		if(loc==(int)LocationID.kitchen) {
			title="Willow Farm Kitchen";
		}
		else if(loc==(int)LocationID.garden) {
			title="Willow Farm Garden";
		}
		else if(loc==(int)LocationID.hedgerow) {
			title="Hedgerow";
		}
		else if(loc==(int)LocationID.orchard) {
			title="Orchard";
		}
		locationTitleLabel.text = title;
	}
	
	
	void SetAmbience(AudioClip ambienceClip) {
		ambience.clip = ambienceClip;
		ambience.Play();
	}
	
	void SetRandomAmbience() {
		// The integer overload of Random.Range excludes its upper bound, so selection is 0 to 3,
		// one clip each.
		int selection = UnityEngine.Random.Range(0, 4);
		if(selection == 0) {
			SetAmbience(Resources.Load("Ambience/Original River Cottage Ambient 1 ") as AudioClip);
		}
		else if(selection == 1) {
			SetAmbience(Resources.Load("Ambience/Original River Cottage Ambient 3") as AudioClip);
		}
		else if(selection == 2) {
			SetAmbience(Resources.Load("Ambience/Original River Cottage Ambient 5") as AudioClip);
		}
		else if(selection == 3) {
			SetAmbience(Resources.Load("Ambience/Original River Cottage Ambient 4") as AudioClip);
		}	
	}

	/// <summary>
	/// Sets up visuals, sound and both data tables for a single location and season, and always
	/// returns true; the kitchen gets its own ambience and a shadow layer, and the other locations
	/// get a random ambience.
	/// </summary>
	public bool PopulateItems(Season season, int locationNumber, int level) {
		location=locationNumber;
		SetTitle(location);
		if(locationNumber==(int)LocationID.kitchen) {
			locationName="Kitchen";
			SetAmbience(Resources.Load("Ambience/Original River Cottage Ambient 2 (kitchen)") as AudioClip);
			shadowLayer.mainTexture = Resources.Load("Backgrounds/"+locationName+"ShadowLayer") as Texture2D;
		}
		else if(locationNumber==(int)LocationID.garden) {
			locationName="Garden";
			SetRandomAmbience();
		}
		else if(locationNumber==(int)LocationID.hedgerow) {
			locationName="Hedgerow";
			SetRandomAmbience();
		}
		else if(locationNumber==(int)LocationID.orchard) {
			locationName="Orchard";
			SetRandomAmbience();
		}
		
		background.mainTexture = Resources.Load("Backgrounds/"+locationName) as Texture2D;
		grungeLayer.mainTexture = Resources.Load("Backgrounds/GardenGrungeLayer") as Texture2D;
		Debug.Log ("season is "+season);
		
		
		// The weather follows Main.instance.currentSeason, not the season argument.
		if(Main.instance.currentSeason==Season.spring) {
			grungeLayer.color = new Color(0.72f, 0.96f, 0.6666f, 0.78f);
			
			// Range(0, 100) gives 0 to 99, so outside the kitchen there is a 40% chance of rain,
			// with frames swapped every 0.2 s; otherwise the rain assets are unloaded and the
			// layer destroyed.
			if(locationNumber!=(int)LocationID.kitchen && UnityEngine.Random.Range(0, 100)<40) {
				InvokeRepeating("Rain", 0.2f, 0.2f);
			}
			else {
				Resources.UnloadAsset(rainLayer.mainTexture);
				Resources.UnloadAsset(rainFrame1);
				Resources.UnloadAsset(rainFrame2);
				Destroy(rainLayer.gameObject);
			}
		}
		else if(Main.instance.currentSeason==Season.summer) {
			// Summer always removes the rain layer; other seasons leave it in place without
			// starting Rain.
			grungeLayer.color = new Color(0.93f, 0.84f, 0.61f, 0.78f);
			Resources.UnloadAsset(rainLayer.mainTexture);
			Resources.UnloadAsset(rainFrame1);
			Resources.UnloadAsset(rainFrame2);
			Destroy(rainLayer.gameObject);
		}
		

		
		// Each parallax layer is optional; when its texture isn't found in Resources, that layer's
		// object is destroyed.
		backgroundBack.mainTexture = Resources.Load("Backgrounds/"+locationName+"Back") as Texture2D;
		if(backgroundBack.mainTexture==null) {
			Destroy(backgroundBack.gameObject);
		}
		backgroundMid.mainTexture = Resources.Load("Backgrounds/"+locationName+"Mid") as Texture2D;
		if(backgroundMid.mainTexture==null) {
			Destroy(backgroundMid.gameObject);
		}
		backgroundFront.mainTexture = Resources.Load("Backgrounds/"+locationName+"Front") as Texture2D;
		if(backgroundFront.mainTexture==null) {
			Destroy(backgroundFront.gameObject);
		}
		

		currentSeason = season;
		Debug.Log("populate with season "+season +" level, "+level +", and location no "+locationNumber);

		itemList = new List<ItemType>();
		
		// Ingredient CSV columns: 0 location, 1 season, 2 difficulty, 3 word, 4 and 5 position, 6
		// rotation, 7 mesh, 8 mirror flag, 9 scrapbook graphic, 11 group, 12 dish.
		string contents = Resources.Load("CSV/ingredient_list_code").ToString();
		Debug.Log ("got item list of "+contents);
		CSVParser myParser=new CSVParser(contents);
		string[] currentLine;
		
		
		myParser.GetNextLine(); //First line is useless.
		
		while((currentLine = myParser.GetNextLine())!=null) {
			string location = currentLine[0];
			string seasonName = currentLine[1];
			string word = currentLine[3];
			// A row is kept only when its word is non-empty, its location and season match, and
			// column 4 holds a position.
			if(!word.Equals(string.Empty) && CheckLocation(locationNumber, location) && CheckSeason(season, seasonName)) {//Only add items for this season and the right location.
				if(!currentLine[4].Equals(string.Empty)) {
					string difficulty = currentLine[2];
					// Difficulty counts are added to and never cleared here or in Initialise, so a
					// second PopulateItems call adds to the first call's totals.
					if(difficulty.Equals("Easy")) {
						existingEasyItems++;	
					}
					else if(difficulty.Equals("Medium")) {
						existingMediumItems++;
					}
					else if(difficulty.Equals("Hard")) {
						existingHardItems++;
					}
					
					// float.Parse throws on malformed text, which stops population partway
					// through.
					float x = float.Parse(currentLine[4]);
					float z = float.Parse(currentLine[5]);
					float rotation = float.Parse(currentLine[6]);

					string meshName = currentLine[7];
					
					
					bool mirrorOnX;
					string status = currentLine[8];
					// Only the exact text "yes" mirrors the item; any other value does not.
					if(status.Equals("yes")) {
						mirrorOnX = true;
					}
					else {
						mirrorOnX = false;
					}
					
					string scrapbookGraphic = currentLine[9];
					String groupName = currentLine[11];
					// A group of "x" or empty text means no group; otherwise any ".png" is removed
					// from the name.
					if(!groupName.Equals("x") && !groupName.Equals(string.Empty)) {
						groupName = groupName.Replace(".png", string.Empty);
					}
					String ingredientOfDish = currentLine[12];
					itemList.Add(new ItemType(word, meshName, x, z, rotation, difficulty, mirrorOnX, scrapbookGraphic, groupName, ingredientOfDish));
				}
			}
			tutorial.RecieveMessage(TutorialMessage.startedGame);
		}
		recipeList = new List<Recipe>();
		contents = Resources.Load("CSV/Recipes").ToString();
		
		myParser=new CSVParser(contents);
		
		
		// The recipe CSV has no header skip; column 0 is the name, columns 1 to 6 are ingredients,
		// and each row must have at least seven columns.
		while((currentLine = myParser.GetNextLine())!=null) {
			string name = currentLine[0];
			string[] ingredients = new string[6];
			for(int i=0;i<6;i++) {
				ingredients[i] = currentLine[i+1];
			}
			recipeList.Add(new Recipe(name, ingredients));
		}
		
		Analytics.Event ("Started Location", new string[]{"location", locationNumber.ToString (),
			"season", season.ToString (), "playthrough", playthroughNumber.ToString()});
		levelStartTime = Time.time;
		return true;
	}
	
	/// <summary>
	/// Matching is exact and case-sensitive against the CSV text; an unknown location number always
	/// gives false.
	/// </summary>
	bool CheckLocation(int locationNumber, string lineLocation) {
		if(locationNumber==(int)LocationID.kitchen && lineLocation.Equals("Kitchen") || (locationNumber==(int)LocationID.garden && lineLocation.Equals("Garden")) ||
			(locationNumber==(int)LocationID.hedgerow && lineLocation.Equals("Hedgerow")) || locationNumber==(int)LocationID.orchard && lineLocation.Equals("Orchard")) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Same exact, case-sensitive matching as CheckLocation, applied to the four seasons.
	/// </summary>
	bool CheckSeason(Season season, string lineSeason) {
		if(season==Season.winter && lineSeason.Equals("Winter") || (season==Season.spring && lineSeason.Equals("Spring")) ||
			(season==Season.summer && lineSeason.Equals("Summer")) || season==Season.autumn && lineSeason.Equals("Autumn")) {
			return true;
		}
		return false;
	}
	
	void SendTutorialMagnifierMessage() {
		tutorial.RecieveMessage(TutorialMessage.draggedMagnifyingGlass);
	}

	void Rain() {
		if(rainFrame==1) {
			rainLayer.mainTexture = rainFrame1;
			rainFrame=2;
		}
		else if(rainFrame==2) {
			rainLayer.mainTexture = rainFrame2;
			rainFrame=1;
		}
	}
	
	
	/// <summary>
	/// Checks every 0.1 s until hugh stops blocking input, then shows the start button.
	/// </summary>
	IEnumerator ShowStartPopup() {
		while(hugh.blockingInput) {
			yield return new WaitForSeconds(0.1f);
		}
		startButton.SetActive (true);
	}
	
	
	
	
	void Update () {
		// The first frame in which hugh blocks input marks its appearance; clicks are handled only
		// after this flag is set.
		if(!hughHasAppeared && hugh.blockingInput) {
			hughHasAppeared=true;
			StartCoroutine(ShowStartPopup());
		}
		
		Main.instance.playTime+=Time.deltaTime;
		
			
		// Holding the button for 0.5 s spawns a magnifier at the cursor, it follows the cursor at
		// z = -2 while held, and releasing the button destroys it and resets the hold timer.
		if(Input.GetMouseButton (0) && !spawnedMagnifier && !scoreScreen) {
			pressTimer+=Time.deltaTime;
			
			if(pressTimer>=0.5) {
				Vector3 mousePoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				
				currentMagnifier = Instantiate (magnifyingGlassPrefab, new 
					Vector3(mousePoint.x, mousePoint.y,
				magnifyingGlassPrefab.transform.position.z), Quaternion.identity) as GameObject;
				currentMagnifier.GetComponent<MagnifyingGlass>().gameScript=this;
				spawnedMagnifier=true;
				iTween.ScaleFrom(currentMagnifier, iTween.Hash("scale", new Vector3(0.01f, 0.01f, 0.01f), "time", 0.5f, "easetype", iTween.EaseType.easeOutElastic));
				tutorial.tutorialText.text = string.Empty;
				
				
			}
		}
		else if(Input.GetMouseButton (0) && spawnedMagnifier && !scoreScreen) {
			Vector3 mousePoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			currentMagnifier.transform.localPosition = new 
				Vector3(mousePoint.x, mousePoint.y,-2f);
			
			
		}
		else if(Input.GetMouseButtonUp (0)) {
			pressTimer=0f;
			
			if(currentMagnifier) {
				SendTutorialMagnifierMessage();
				spawnedMagnifier = false;
				Destroy (currentMagnifier);
				tutorial.tutorialText.text = string.Empty;
			}
			
		}
		
		
		rapidClickFreezeTimer-=Time.deltaTime;
		
		if(scoreScreen) {
			displayTimer-=Time.deltaTime;
			
			// InverseLerp maps displayTimer 3.3 to 0 onto 1 to 0, so displayScore rises from 0 to
			// score; at 1.65 s left it equals ceil(score / 2).
			displayScore = Mathf.CeilToInt(Mathf.Lerp(score, 0, Mathf.InverseLerp(0f, 3.3f, displayTimer)));
		}
		if(startedGame && timer>0 && !hugh.blockingInput) {
			timer-=Time.deltaTime;
			// This works out to timer / initialTime: with 10 s allowed and 2.5 s left, the bar
			// reads 0.25.
			timeBar.sliderValue=Mathf.Lerp(1,0,Mathf.InverseLerp(initialTime, 0, timer));
			overallTimer+=Time.deltaTime;
		}
		if(startedGame && itemsFound>=itemsNeededToWin) {
			Win();
		}
		
		if(startedGame && hintMeter<1f) {
			// Fills at 0.05 per second times hintBoost, so a full meter takes 20 s, or 10 s with
			// the booster.
			hintMeter+=Time.deltaTime * 0.05f * hintBoost;
			if(hintMeter>=1f) {
				readyToHighlight = true;
			}
			hintBar.sliderValue = hintMeter;
		}
		
		// At most three reminders per round, only while no magnifier exists; the first comes after
		// 15 s if the magnifier tutorial flag is 0, otherwise after 30 s.
		if(startedGame && !finishedGame && !hugh.blockingInput && magnifierReminders<3 && currentMagnifier==null) {

			searchTimer+=Time.deltaTime;
			if((searchTimer>=15 && PlayerPrefs.GetInt("ShownMagnifierTutorial")==0)|| searchTimer>=30) {
				tutorial.RecieveMessage(TutorialMessage.showMagnifierTutorial);
				alreadyHeardMagnifierReminder=true;
				magnifierReminders++;
				searchTimer=0;
				
				
			}
		}
		
		if(!hugh.blockingInput && hughHasAppeared) {
			Vector3 inputPosition=Input.mousePosition;
			bool mouseDown = Input.GetMouseButtonDown(0);
			
			// Tutorial steps 2 and 3 turn off clicks entirely.
			if(tutorial.tutorialActive) {
				if(tutorial.tutorialStep ==2 || tutorial.tutorialStep ==3) {
					mouseDown= false;
					Debug.Log ("cancel press until tutorial moves on");
				}
			}
			
			if (mouseDown) {
				lastPointClicked = Input.mousePosition;
				if(hugh.blockingInput || Time.time - lastClickBlockTime <= 0.5f) {
					return;
				}
				// Click priority: a recipe unlock popup ends the level, then the recipe popup, the
				// find popup and the start button are dismissed in that order, and only after
				// those do clicks reach the scene.
				if(recipeUnlockPopup) {
					Destroy(recipeUnlockPopup.gameObject);
					EndLevel();
				}
				else if(showingRecipePopup) {
					showingRecipePopup=false;
					
					SFX.instance.Click();
					SFX.instance.Woosh();
					// With a scrapbook target, dismissing the recipe popup brings up the find
					// popup for the next click; without one, play starts at once.
					if(itemForScrapbook!=null) {
						Destroy(findRecipePopup);
						showingFindPopup=true;
					}
					else {
						showingStartButton=false;
						Destroy(startButton);
						
						iTween.ScaleTo(findRecipePopup, iTween.Hash("scale", Vector3.one*0.000001f, "time", 0.5f, "easetype", iTween.EaseType.easeOutCubic, "oncomplete", "Kill"));
						iTween.ScaleTo(fullScreenButton, iTween.Hash("scale", Vector3.one*0.000001f, "time", 0.5f, "easetype", iTween.EaseType.easeOutCubic, "oncomplete", "Kill"));
						lastSelectionTime = Time.timeSinceLevelLoad;
						StartGame();
					}
				}
				else if(showingFindPopup) {
					showingFindPopup=false;
					showingStartButton=true;
					Destroy (startButton);
					
					SFX.instance.Click();
					SFX.instance.Woosh();
					iTween.ScaleTo(findItemPopup, iTween.Hash("scale", Vector3.one*0.000001f, "time", 0.5f, "easetype", iTween.EaseType.easeOutCubic, "oncomplete", "Kill"));
					iTween.ScaleTo(fullScreenButton, iTween.Hash("scale", Vector3.one*0.000001f, "time", 0.5f, "easetype", iTween.EaseType.easeOutCubic, "oncomplete", "Kill"));
					showingStartButton=false;
					lastSelectionTime = Time.timeSinceLevelLoad;
					StartGame();
				}
				else if(showingStartButton && !startedGame) {
					SFX.instance.Click();
					SFX.instance.Woosh();
					showingStartButton=false;
					iTween.ScaleTo(startButton, iTween.Hash("scale", Vector3.one*0.000001f, "time", 0.5f, "easetype", iTween.EaseType.easeOutElastic, "oncomplete", "Kill"));
					iTween.ScaleTo(fullScreenButton, iTween.Hash("scale", Vector3.one*0.000001f, "time", 0.5f, "easetype", iTween.EaseType.easeOutElastic, "oncomplete", "Kill"));
					lastSelectionTime = Time.timeSinceLevelLoad;
					StartGame();
				}
				else if(startedGame) {
					Ray ray = Camera.main.ScreenPointToRay(inputPosition);
					// A sphere cast of radius 0.075 along the click ray returns every collider it
					// touches, so one click can reach several objects.
					RaycastHit[] hits = Physics.SphereCastAll(ray, 0.075f, 10000f);
					Transform itemClicked = null;
					foreach(RaycastHit currentHit in hits) {
						// A hint bar click does something only from tutorial step 8; it highlights
						// when the meter is full, and otherwise the failed attempt is reported to
						// analytics.
						if(currentHit.transform.gameObject == hintBar.gameObject) {
							if(tutorial.tutorialStep>7) {
							tutorial.RecieveMessage(TutorialMessage.clickedHint);
								
							if(readyToHighlight && hintMeter>=1f) {
								Debug.Log ("clicked hintbar");
								HighlightHint();
							}
							else {
								Analytics.Event ("Hint Use Failed", new string[]{"hintsUsed", hintsUsed.ToString (),
									"location", location.ToString (),
									"season", currentSeason.ToString ()});
							}
							}
						}
						else if(currentHit.transform.rigidbody) {
							if(CheckClick(currentHit.transform.rigidbody)) {
								itemClicked = currentHit.transform;
							}
						}
						else if(currentHit.transform.parent.rigidbody != null) {
							if(CheckClick(currentHit.transform.parent.rigidbody)) {
								itemClicked = currentHit.transform.parent;
							}
						}
					}
					if(itemClicked != null) {
						SpawnFloatingLabel(itemClicked, true);
					}
					else {
						
						// A miss counts only while not frozen, and a red label shows the name of
						// one hit object picked at random, if anything was hit.
						if(rapidClickFreezeTimer<=0) {
							rapidClickCount++;
							if(hits.Length>0) {
								SpawnFloatingLabel(hits[UnityEngine.Random.Range(0, hits.Length)].transform, false);
							}
						}
					}
					if(rapidClickCount>=3 && !finishedGame) {
						SFX.instance.Woosh();
						RapidClickPopup();
					}
				}
			}
		}
		else {
			lastClickBlockTime = Time.time;
		}
	}

	/// <summary>
	/// Back to the map, after the recipe popup or from the score screen.
	/// </summary>
	public void EndLevel() {
		// The XP passed to Main is floor(score / 10); when reached from the score screen, score
		// already includes the bonuses.
		SFX.instance.Click();
		SFX.instance.Woosh();
		Music.instance.Play();
		Main.instance.FinishGame(location, Mathf.FloorToInt(score*0.1f));
		UnloadTextures();
		Destroy(gameObject);
	}

	void SpawnFloatingLabel(Transform itemClicked, bool isCorrectAnswer) {
		
		// Only objects with a rigidbody get a label; it shows the object's name, grows in, rises
		// one unit over 2 s and shrinks away after 1.5 s.
		if(Time.timeSinceLevelLoad>lastFloatingTextTime+0.25f && itemClicked.rigidbody != null) {
			lastFloatingTextTime = Time.timeSinceLevelLoad;
			GameObject textClone;
			if(isCorrectAnswer) {
				textClone = Instantiate(popupLabel) as GameObject;
			}
			else {
				textClone = Instantiate(popupLabelRed) as GameObject;
			}
			textClone.transform.parent = transform;
			Vector3 itemClickedPoint = itemClicked.position;
			textClone.transform.position = new Vector3(itemClickedPoint.x, itemClickedPoint.y, -1);
			textClone.GetComponent<UILabel>().text = itemClicked.name;
			
	    	iTween.ScaleFrom(textClone, iTween.Hash("scale", Vector3.one*0.01f, "time",0.5f,"easetype", iTween.EaseType.easeOutSine));
	    	
	    	iTween.MoveTo(textClone, iTween.Hash("position", textClone.transform.position+Vector3.up, "time",2f,"easetype", iTween.EaseType.easeOutSine));
			iTween.ScaleTo(textClone, iTween.Hash("scale", Vector3.one*0.01f, "delay", 1.5f, "time",0.5f,"easetype", iTween.EaseType.easeInSine));
		}
	}
	
	/// <summary>
	/// Returns true only for a clicked rigidbody whose name equals a SearchOption marked correct;
	/// before that, clicks are rejected while frozen, before tutorial step 4, and within 0.25 s of
	/// the last selection.
	/// </summary>
	public bool CheckClick(Rigidbody itemClicked) {
		
		
		// A clicked chair has a 1 in 100 chance of playing a squeak.
		if(itemClicked.name.Contains("Chair") && UnityEngine.Random.Range(0, 100)==0) {
			iTween.Stab(gameObject, Resources.Load("chairsqueaking") as AudioClip, 0);
		}
		if(itemClicked==null) {
			Debug.Log ("it was null");
			return false;
		}
		if(rapidClickFreezeTimer>0) {
			Debug.Log ("game is frozen");
			return false;
		}
		
		if(tutorial.tutorialActive && tutorial.tutorialStep<4 ) {
			Debug.Log ("tutorial is locking items");
			return false;
		}
		if(Time.timeSinceLevelLoad<lastSelectionTime+0.25f) {
			return false;
		}
		
		bool correctClick = false;
		foreach(SearchOption possibleCorrect in itemsToFind) {
			// Matching is by exact object name, so scene object names must equal the SearchOption
			// names.
			if(possibleCorrect != null && itemClicked.rigidbody!=null && itemClicked.rigidbody.name.Equals(possibleCorrect.name) && possibleCorrect.correctAnswer) {
				correctClick = true;
				foundOption = possibleCorrect;
				break;
			}
			
		}
		
		if(correctClick) {
			searchTimer=0;
			// After tutorial step 12 and with no hint showing, there is a 1 in 20 chance of one
			// extra clip; Range(38, 41) picks 38, 39 or 40.
			if(UnityEngine.Random.Range(0, 20)==0 && !highlightActive && tutorial.tutorialStep>12) {
				int factSelection = UnityEngine.Random.Range(38, 41);
				iTween.Stab(Camera.main.gameObject, Resources.Load("Audio_Hugh/audio_0"+factSelection) as AudioClip, 0);
			}
			tutorial.RecieveMessage(TutorialMessage.clickedInGameItem);
			
			lastSelectionTime = Time.timeSinceLevelLoad;
			CancelHighlight();
			if(itemForScrapbook!=null && itemClicked.name.Equals(itemForScrapbook.word)) {
				PlayerPrefs.SetInt("FoundItem"+itemForScrapbook.scrapbookID, 1);
			}
			// The ingredient flag key combines the item's scrapbookID with the target recipe name;
			// ShowScoreScreen rebuilds the same key from the recipe's ingredient cells.
			if(itemForRecipe!=null && itemClicked.name.Equals(itemForRecipe.word)) {
				PlayerPrefs.SetInt("FoundIngredient"+itemForRecipe.scrapbookID+"ForRecipe"+recipeToTarget.name, 1);
				foundRecipeIngredient=true;
			}
			// Pitch rises 3% for each item already found: the fifth find plays at 1.12.
			iTween.Stab(gameObject, new Hashtable()
                  {{"audioclip",correctAnswerSound},{"delay",0},{"pitch", 1+0.03f*itemsFound}});
			
			++itemsFound;
			score+=1000;
			SetScoreLabel(score);
			// The bonus is for time left unused. Finding an item with 7.5s left adds
			// floor(7.5 * 100) = 750.
			timeBonus+=Mathf.FloorToInt(timer*100);
			timer=initialTime;
			// The found item grows 1.5 times, lifts 0.05 units, falls 5 units after 0.25 s, and is
			// destroyed after 1 s.
			iTween.ScaleTo(itemClicked.rigidbody.gameObject, iTween.Hash("scale", itemClicked.rigidbody.transform.localScale*1.5F, "time", 0.5f, "easetype", iTween.EaseType.easeInOutSine));
			iTween.MoveTo(itemClicked.rigidbody.gameObject, iTween.Hash("position", new Vector3(itemClicked.rigidbody.transform.position.x,itemClicked.rigidbody.transform.position.y-5f, itemClicked.rigidbody.transform.position.z), "time", 0.25f, "delay", 0.25f, "easetype", iTween.EaseType.easeInSine));
			iTween.MoveTo(itemClicked.rigidbody.gameObject, iTween.Hash("position", new Vector3(itemClicked.rigidbody.transform.position.x,itemClicked.rigidbody.transform.position.y+0.05f, itemClicked.rigidbody.transform.position.z), "time", 0.25f, "delay", 0f, "easetype", iTween.EaseType.easeOutSine));
			
			StartCoroutine(WaitAndKill(itemClicked.rigidbody.gameObject, 1f));
			// Finding one member of a group removes every other member from the scene, before
			// GetNewWord looks for a replacement.
			if(!foundOption.groupName.Equals(string.Empty)) {
				RemoveGroup(foundOption.groupName);
			}
			// GetNewWord clears the found option's flags as soon as it starts, so a second click
			// on the same name before destruction no longer matches.
			StartCoroutine(GetNewWord(foundOption));
			
				
			tutorial.tutorialText.text = string.Empty;
			
			alreadyHeardMagnifierReminder=false;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Animates every item in the group away and pads its name with spaces, so name lookups by word
	/// and CheckClick's name match no longer find it in the second before it is destroyed.
	/// </summary>
	void RemoveGroup(string groupName) {
		foreach(ItemType type in itemList) {
			if(type.groupName.Equals(groupName)) {
				GameObject item = GameObject.Find(type.word);
				
				if(item != null) {
					iTween.ScaleTo(item, iTween.Hash("scale", item.transform.localScale*1.5F, "time", 0.5f, "easetype", iTween.EaseType.easeInOutSine));
					iTween.MoveTo(item, iTween.Hash("position", new Vector3(item.transform.position.x,item.transform.position.y-5f, item.transform.position.z), "time", 0.25f, "delay", 0.25f, "easetype", iTween.EaseType.easeInSine));
					iTween.MoveTo(item, iTween.Hash("position", new Vector3(item.transform.position.x,item.transform.position.y+0.05f, item.transform.position.z), "time", 0.25f, "delay", 0f, "easetype", iTween.EaseType.easeOutSine));
					item.transform.name=" "+item.transform.name + " ";
					StartCoroutine(WaitAndKill(item, 1f));
				}
			}
		}
	}
	
	void SetScoreLabel(float newScore) {
		// Tweens from the label's current number; int.Parse throws if the label holds anything but
		// an integer.
		iTween.ValueTo(gameObject, iTween.Hash("from", int.Parse(scoreLabel.text), "to", newScore, "time", 0.2f, "onupdate", "UpdateScoreLabel"));
	}
	
	void UpdateScoreLabel(float newScore) {
		// Once the score screen is up, the in-game label stops changing.
		if(!scoreScreen) {
			scoreLabel.text = Mathf.Floor(newScore).ToString();
		}
	}
	
	void RapidClickPopup() {
		// Does nothing while a freeze is already running; otherwise it freezes clicks for 4 s and
		// shows a tablet at local z = -512.5.
		if(rapidClickFreezeTimer<=0) {
			iTween.Stab(Camera.main.gameObject, Resources.Load("Audio_Hugh/audio_032") as AudioClip, 0);
			rapidClickFreezeTimer=4f;
			GameObject slowDownTablet = Instantiate(slowDownPrefab, transform.position-Vector3.forward, Quaternion.identity) as GameObject;
			slowDownTablet.transform.parent = transform;
			slowDownTablet.transform.localPosition = new Vector3(0, 0, -512.5f);
			// The tablet goes when the freeze ends.
			StartCoroutine(WaitAndKill(slowDownTablet, rapidClickFreezeTimer));
			Analytics.Event("Rapid Click Popup", new string[]{"location", location.ToString(), "season", currentSeason.ToString() });
		}
	}
	
	IEnumerator WaitAndKill(GameObject victim, float waitTime) {
		yield return new WaitForSeconds(waitTime);
		Destroy (victim);
	}
	
	/// <summary>
	/// Starts the per-item timer at full time and zeroes the round's time bonus, finds and search
	/// time.
	/// </summary>
	void StartGame() {
		startedGame =true;
		timer=initialTime;
		timeBonus=0;
		itemsFound=0;
		
		searchTimer=0;
		
	}
	
	void TutorialWinMessage() {
		tutorial.RecieveMessage(TutorialMessage.wonGame);
	}
	
	void Win() {
		string playthroughsKey = location+"Playthroughs";
		// The playthrough count is stored per location under keys like "2Playthroughs", which
		// SpawnItems reads back, so it counts the wins at this location.
		playthroughNumber++;
		PlayerPrefs.SetInt(playthroughsKey, playthroughNumber);
		
		startedGame = false;
		finishedGame = true;

		Analytics.Event ("Location Completed", new string[]{"location", location.ToString(), "season",
			currentSeason.ToString(),
			"time", Mathf.FloorToInt (Time.time - levelStartTime).ToString (),
			"playthrough", playthroughNumber.ToString()});

		// Congratulations runs after 1 s; ShowScoreScreen waits 1.1 s and then until hugh stops
		// blocking input, so the score screen comes after any dialogue started there.
		Invoke ("Congratulations", 1);
		StartCoroutine(ShowScoreScreen());
	}
	
	public void Congratulations() {
		
		
		
		
		
		// Only after tutorial step 12: one of three expressions with equal odds, and a 6 in 9
		// chance of clips 18 to 23, otherwise 35 to 37.
		if(tutorial.tutorialStep>12) {
		HughExpression hExp;
		int expSelection = UnityEngine.Random.Range(0, 3);
		if(expSelection==0) {
			hExp = HughExpression.happy;	
		}
		else if(expSelection==1) {
			hExp = HughExpression.welcoming;	
		}
		else {
			hExp = HughExpression.excited;	
		}
		int factNumber;
		if(UnityEngine.Random.Range(0, 9)<6) {
				factNumber=UnityEngine.Random.Range(18, 24);
			}
			else {
				factNumber=UnityEngine.Random.Range(35, 38);
			}
		hugh.SpeakDialogue("audio_0"+factNumber, hExp);
		}
	}
	
	public IEnumerator ShowScoreScreen() {
		yield return new WaitForSeconds(1.1f);
		//Wait for audio popup to disappear before displaying score screen
		while(hugh.blockingInput) {
			yield return new WaitForSeconds(0.1f);
		}
		TutorialWinMessage();
		SFX.instance.Woosh();
		scoreScreen = true;
		displayTimer = 3.3f;
		displayScore = 0;
		audio.pitch = 1f;
		iTween.Stab(gameObject, scoreSound, 0f);
		
		// The variant with a scrapbook box appears when the target's FoundItem flag is set; the
		// flag is kept in PlayerPrefs, so it may come from an earlier round.
		if(itemForScrapbook != null && PlayerPrefs.GetInt("FoundItem"+itemForScrapbook.scrapbookID)==1) {
			scoreScript = (Instantiate(Resources.Load("Prefabs/ScoreScreen") as GameObject)as GameObject).GetComponent<ScoreScreen>();
			Analytics.Event ("Scrapbook Item Unlocked", new string[]{"scrapbook",
				itemForScrapbook.word});
			scoreScript.SetScrapbookSprite(location, itemForScrapbook.scrapbookGraphicName);
		}
		else {
			scoreScript = (Instantiate(Resources.Load("Prefabs/ScoreScreenWithoutBox") as GameObject)as GameObject).GetComponent<ScoreScreen>();	
		}
		
		scoreScript.transform.parent = centralScene.transform;
		scoreScript.gameScript = this;
		scoreScript.SetIngredientsFound(itemsFound, itemsNeededToWin);
		
		
		if(foundRecipeIngredient) {
			Debug.Log ("found recipe ingredient FOR "+recipeToTarget.name);
			string[] recipeItems = recipeToTarget.ingredients;
			bool foundLockedIngredient=false;
			foreach(string ingredient in recipeItems) {
				// The recipe unlocks only when every non-empty ingredient cell has its flag set;
				// empty cells are skipped.
				if(PlayerPrefs.GetInt("FoundIngredient"+ingredient+"ForRecipe"+recipeToTarget.name)!=1 && !ingredient.Equals(string.Empty)) {
					foundLockedIngredient=true;
					break;
				}
			}
			if(!foundLockedIngredient) {
				Debug.Log ("UNLOCKING RECIPE: "+recipeToTarget.name);
				PlayerPrefs.SetInt("FoundRecipe"+recipeToTarget.name, 1);
				StartCoroutine (ShowRecipeUnlockPopup(recipeToTarget));
				Analytics.Event ("Recipe Unlocked", new string[]{"recipe", recipeToTarget.name});
			}
		}
		
		int scoreBonus=0;
		
		if(tutorial.tutorialStep>7) {
			// Each bonus is clamped to 0 to 600. Example: 23.7 s overall gives 600 - 230 = 370,
			// and 2 hints give 600 - 400 = 200. From 60 s, or from 3 hints, that bonus is 0.
			int overallTimeBonus = Mathf.Clamp(600-10*Mathf.FloorToInt(overallTimer), 0, 600);
			int hintBonus = Mathf.Clamp(600-200*hintsUsed, 0, 600);
			
			scoreBonus = timeBonus+overallTimeBonus+hintBonus;
			
			iTween.ValueTo(scoreScript.gameObject, iTween.Hash("from", 0, "to", scoreBonus, "delay", 0, "time", 1, "onupdate", "SetHintAndTimeBonus"));
		}
		int newScore = Mathf.FloorToInt(score)+scoreBonus;
		// Example: 5000 base plus bonuses of 2000 + 370 + 200 gives 7570, and an XP gain of 757.
		int xpGain = Mathf.FloorToInt(newScore*0.1f);
		
		
		// The score screen counts bonus, location score, total and XP in turn, starting 0, 0.33,
		// 0.66 and 1 s apart.
		iTween.ValueTo(scoreScript.gameObject, iTween.Hash("from", 0, "to", score, "delay", 0.33f, "time", 1, "onupdate", "SetLocationScore"));
		iTween.ValueTo(scoreScript.gameObject, iTween.Hash("from", 0, "to", newScore, "delay", 0.66f, "time", 1, "onupdate", "SetScore"));
		iTween.ValueTo(scoreScript.gameObject, iTween.Hash("from",0, "to", xpGain, "delay", 1, "time", 1, "onupdate", "SetXP"));
		// Storing the total here means EndLevel reports it, not the raw score.
		score=newScore;
		
		scoreScript.SetShareMessage("I've just scored "+ newScore +" in the "+locationName +" while playing Willow Farm Get Foraging!");

		if (currentMagnifier != null) {
			Destroy (currentMagnifier);
		}
	}

	/// <summary>
	/// Waits in 0.25 s steps until waitingToShowRecipe is cleared, then replaces any popup already
	/// shown; Update's next click destroys the popup and calls EndLevel.
	/// </summary>
	IEnumerator ShowRecipeUnlockPopup(Recipe recipe) {
		waitingToShowRecipe=true;
		while(waitingToShowRecipe) {
			yield return new WaitForSeconds(0.25f);
		}
		if(recipeUnlockPopup) {
			Destroy(recipeUnlockPopup.gameObject);
		}
		recipeUnlockPopup = Instantiate(recipeUnlockPopupPrefab) as RecipeUnlockPopup;
		recipeUnlockPopup.transform.parent = transform;
		recipeUnlockPopup.SetRecipe(recipe);
		iTween.Stab(recipeUnlockPopup.gameObject, correctAnswerSound, 0f);
	}
	
	/// <summary>
	/// Public entry point with the same gate as a hint bar click in Update: the hint fires only
	/// when the meter is full and ready.
	/// </summary>
	public void CheckAndHighlight() {
		Debug.Log ("clicked hintbar. ready = "+readyToHighlight+" and meter value is "+hintMeter);
		if(readyToHighlight && hintMeter>=1f) {
			Debug.Log ("it worked");
			HighlightHint();
		}
	}
	
	/// <summary>
	/// Before tutorial step 8 it refuses without counting a hint. Otherwise it circles the first
	/// itemsToFind entry marked correct, centred on its collider, on the first child with a
	/// collider, or on its position. The circle shrinks from scale 45 to 5 over 3 s. The meter
	/// stays full but not ready, so no new hint can start until CancelHighlight empties it.
	/// </summary>
	void HighlightHint() {
		if(tutorial.tutorialStep<8) {
			Debug.Log ("can't highlight at this tutorial stage");
			return;
		}
		Debug.Log ("highlight hint");
		
		hintsUsed++;
		Analytics.Event ("Hint Used", new string[]{"hintsUsed", hintsUsed.ToString(),
			"location", location.ToString (), "season", currentSeason.ToString()});
		readyToHighlight=false;
		bool foundAnswer = false;
		string answerName=string.Empty;
		for(int i=0;i<itemList.Count && !foundAnswer;i++) {
			if(itemsToFind[i].correctAnswer) {
				foundAnswer=true;
				answerName = itemsToFind[i].name;
				
			}
		}
		Transform hintItem = GameObject.Find (answerName).transform;
		Debug.Log ("highlight "+hintItem);
		hintCircle = (Instantiate (circlePrefab) as GameObject).transform;
		Vector3 circlePoint;
		if(hintItem.collider != null) {
			circlePoint = hintItem.collider.bounds.center;
		}
		else {
			circlePoint = hintItem.position;
			foreach(Transform child in hintItem) {
				if(child.collider != null) {
					circlePoint = child.collider.bounds.center;
					break;
				}
			}
		}
		hintCircle.position = new Vector3(circlePoint.x, circlePoint.y, -0.5644845f);
		hintCircle.localScale = new Vector3(45, 1, 45);
		hintCircle.parent = transform;
		Debug.Log ("got circle: "+hintCircle);
		iTween.ScaleTo(hintCircle.gameObject, iTween.Hash("scale", new Vector3(5f, 1f, 5f), "time", 3, "easetype", iTween.EaseType.easeOutSine));
		Debug.Log ("yup");
		highlightActive=true;
		Debug.Log ("done");
	}
	
	/// <summary>
	/// Runs on each correct find; it removes the circle and empties the meter only when a highlight
	/// is showing.
	/// </summary>
	void CancelHighlight() {
		if(highlightActive) {
			Destroy(hintCircle.gameObject);
			hintMeter=0f;
			highlightActive=false;
		}
	}
	
	
	/// <summary>
	/// Retires the found option, then scans itemsToFind in order for the first option that is
	/// active, not already correct, still in the scene and not already shown in a label. That
	/// option takes over the bar, and the box and label shrink and regrow with the text swapped at
	/// the 0.5 s midpoint. If every candidate is already shown, the last one seen is reused; if
	/// there is none, the box is emptied and hidden.
	/// </summary>
	IEnumerator GetNewWord(SearchOption optionToReplace) {
		
		optionToReplace.correctAnswer=false;
		optionToReplace.active=false;
		int barNumber = optionToReplace.number;
			if(textBoxLabels[barNumber]==null || (barNumber>=textBoxLabels.Length))  {
				Debug.Log ("textBoxLabels["+barNumber+"] is null");
			}
			else {
			//Spawn the new word, and change the state of itemsToFind to accomodate for it.
			bool foundNewWord=false;
			int option=0;
			int validDuplicate = 0;
			bool foundValidDuplicate=false;
			while(!foundNewWord && option<itemsToFind.Length) {
				if(itemsToFind[option].active && !itemsToFind[option].correctAnswer && GameObject.Find(itemsToFind[option].name)!=null) {
					
					bool alreadyOnScreen = false;
					foreach(UILabel onScreenLabel in textBoxLabels) {
						if(onScreenLabel.text.Equals(itemsToFind[option].name)) {
							// Overwritten on each match, so the last match found in the scan is
							// the one that gets reused.
							validDuplicate = option;
							foundValidDuplicate=true;
							alreadyOnScreen=true;
								
						}
					}
					if(!alreadyOnScreen) {
						itemsToFind[option].number = barNumber;
						itemsToFind[option].correctAnswer=true;
						foundNewWord=true;
						
						iTween.ScaleTo(textBoxes[barNumber].gameObject, iTween.Hash("scale", new Vector3(0.001f, 0.001f, 1), "delay",0, "time", 0.5f, "easetype", iTween.EaseType.easeInOutElastic, "islocal", true));
						iTween.ScaleTo(textBoxes[barNumber].gameObject, iTween.Hash("scale", boxLocalScale, "delay",0.5f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutElastic, "islocal", true));
					
						iTween.ScaleTo(textBoxLabels[barNumber].gameObject, iTween.Hash("scale", new Vector3(0.001f, 0.001f, 1), "delay",0, "time", 0.5f, "easetype", iTween.EaseType.easeInOutElastic, "islocal", true));
						iTween.ScaleTo(textBoxLabels[barNumber].gameObject, iTween.Hash("scale", labelLocalScale, "delay",0.5f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutElastic, "islocal", true));
						
						yield return new WaitForSeconds(0.5f);
						
						textBoxLabels[barNumber].text = itemsToFind[option].name;
					}
					else {
						option++;
					}
				}
				else {
					option++;
				}
			}
			
			if(!foundNewWord) {
				
				
				if(foundValidDuplicate) {
					itemsToFind[validDuplicate].number = barNumber;
					itemsToFind[validDuplicate].correctAnswer=true;
					iTween.ScaleTo(textBoxes[barNumber].gameObject, iTween.Hash("scale", new Vector3(0.001f, 0.001f, 1), "delay",0, "time", 0.5f, "easetype", iTween.EaseType.easeInOutElastic, "islocal", true));
					iTween.ScaleTo(textBoxes[barNumber].gameObject, iTween.Hash("scale", boxLocalScale, "delay",0.5f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutElastic, "islocal", true));
				
					iTween.ScaleTo(textBoxLabels[barNumber].gameObject, iTween.Hash("scale", new Vector3(0.001f, 0.001f, 1), "delay",0, "time", 0.5f, "easetype", iTween.EaseType.easeInOutElastic, "islocal", true));
					iTween.ScaleTo(textBoxLabels[barNumber].gameObject, iTween.Hash("scale", labelLocalScale, "delay",0.5f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutElastic, "islocal", true));
				
					yield return new WaitForSeconds(0.5f);
					textBoxLabels[barNumber].text = (itemsToFind[validDuplicate].name);
				}
				else {
					textBoxLabels[barNumber].text=string.Empty;
					textBoxes[barNumber].gameObject.SetActiveRecursively(false);
				}
			}
			
		}
	}
	
	/// <summary>
	/// Unloads every layer texture and each atlas texture in atlasList; EndLevel calls this before
	/// destroying the object.
	/// </summary>
	public void UnloadTextures() {
		Resources.UnloadAsset(background.mainTexture);
		Resources.UnloadAsset(backgroundBack.mainTexture);
		Resources.UnloadAsset(backgroundMid.mainTexture);
		Resources.UnloadAsset(backgroundFront.mainTexture);
		Resources.UnloadAsset(rainLayer.mainTexture);
		Resources.UnloadAsset(rainFrame1);
		Resources.UnloadAsset(rainFrame2);
		Resources.UnloadAsset(grungeLayer.mainTexture);
		Resources.UnloadAsset(shadowLayer.mainTexture);
		foreach(UIAtlas atlas in atlasList) {
			Debug.Log ("Unload atlas "+atlas.name);
			Resources.UnloadAsset(atlas.texture);
		}
	}
}
