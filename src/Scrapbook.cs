using UnityEngine;
using System;
using System.Collections.Generic;

public class Scrapbook : MonoBehaviour
{
	//Shorthands
	public const float DAYS_BETWEEN_UNLOCKS = 1f;
	//Notification strings
	public const string SCRAPBOOK_UNLOCK_NOTIFICATION_TITLE = "Willowbrook Get Foraging";
	public const string SCRAPBOOK_UNLOCK_NOTIFICATION_TEXT = "You can now unlock another ingredient in your Willowbrook note book!";
	//Singleton instance
	public static Scrapbook instance;
	//Parent/child shenanigans
	public Transform barParent;
	//UI Stuff
	public ScrapbookBar[] scrapbookBars;
	public RecipeBar[] recipeBars;
	public RecipeIndexBar[] indexBars;
	//Lists
	List<ScrapbookItem> scrapbookItems;
	List<string> scrapbookRecipes;
	List<string> scrapbookRecipeIndexes;
	//Internal mouse position checking
	Vector3 formerMousePosition;
	int currentScrapbookPosition;
	//other misc.
	private bool tryFacebookPost;
	//toggle overlay for graying
	public GameObject notebookButtonOverlay;
	public GameObject recipeButtonOverlay;
	public GameObject notebookButton;
	public GameObject recipeButton;
	//
	public ScrapbookBar barPrefab;
	public RecipeBar recipeBarPrefab;
	public RecipeIndexBar indexBarPrefab;
	private HiddenObjectGame gameScript;
	private bool recipeBook;
	private float recipeHeightMod;
	public UILabel indexLabel;
    private DateTime lastUnlock;
    private DateTime nextUnlock;

	void Awake()
	{
		//Singleton instance
		instance = this;
	}

	//Setup
	void Start()
	{
		GameObject sceneScript = GameObject.Find("HiddenObjectGame(Clone)");
		if(sceneScript != null)
		{
			//Get hidden object game script
			gameScript = sceneScript.GetComponent<HiddenObjectGame>();
			//Disable it, so we don't scroll stuff while browsing the notebook
			gameScript.enabled = false;
		}
        // The last unlock time is stored as DateTime ticks in a string. A missing or unparsable
        // value falls back to MinValue, so nextUnlock lands in the past and an unlock is available
        // straight away.
        string lastUnlockTime = PlayerPrefs.GetString("LastUnlockScrapbookTime", String.Empty);
        try
        {
            lastUnlock = new DateTime(long.Parse(lastUnlockTime));
        }
        catch (Exception) 
        {
            lastUnlock = DateTime.MinValue;    
        }
        nextUnlock = new DateTime(lastUnlock.Ticks);
        // The next unlock is one day after the last one. DateTime.Now is local time, so changing
        // the device clock shifts the countdown.
        nextUnlock = nextUnlock.AddDays(DAYS_BETWEEN_UNLOCKS);
		//Needed for proper initialization of mouse/touch checking
		formerMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		//Get our item list from our parsed ingredient list
		GetItemList();
		//Actually spawn the bars and load the textures
		UpdateShownItems();
		//Toggle overlay graying
		SetButtonOverlays();
	}

	//Retrieve item information from parsed CSV file
	void GetItemList()
	{
		//First get our recipes
		GetRecipeList();
		//Now get our ingredients
		scrapbookItems = new List<ScrapbookItem>();
		string listText = Resources.Load<TextAsset>("CSV/ingredient_list_code").ToString();
		CSVParser parser = new CSVParser(listText);
		string[] items;

		while ((items = parser.GetNextLine()) != null)
		{
			//If we haven't already spawned something
            if(items[11] != string.Empty 
               && items[11] != "x" 
               && items[8] == "yes" 
               && ItemIsAvailable(items[0]) 
               && !ItemAlreadyExists(items[7])
               && items[4] != string.Empty)
			{		
				//check if we already spawned a scrapbook bar for this location
				string foundItemID = items[12];
				bool hasFound = false;
				// Second duplicate filter, this time by found-item id (column 12). Two rows with
				// different journal names but the same id still produce only one bar.
				foreach(ScrapbookItem s in scrapbookItems)
				{
					if (s.id.Equals(foundItemID))
					{
						hasFound = true;
						break;
					}
				}
				//if we already have this item, continue processing without making a bar
				if (hasFound) continue;
				//Get the name from the ingredient list
				string itemName = items[3];
				//As well as the correct name for the journal
				string itemNameCorrect = items[7];
				//Whether it has been found or not
				bool discovered = PlayerPrefs.GetInt("FoundItem" + foundItemID) == 1;
				//GetLocationName...
				string location = items[0];
				//Find our graphic
				string graphicName = items[11].Replace(".png", string.Empty);
				//Add it to our list
				scrapbookItems.Add(new ScrapbookItem(itemName, itemNameCorrect, discovered, location, graphicName, foundItemID));
			}
		}	
		//Sort the list by found/not found first and then alphabetically
		scrapbookItems.Sort((ScrapbookItem a, ScrapbookItem b) => 
		{return (b.discovered.CompareTo(a.discovered) * 10) + (a.displayName.CompareTo(b.displayName));});
	}

	//Is the location of this item already unlocked through PlayerPrefs?
	bool ItemIsAvailable(string locationName)
	{
		//Check if we have already acquired this location
		if(locationName.Equals("Kitchen") ||//the kitchen is always visible
		   PlayerPrefs.GetInt("LoadedLevel" + locationName) == 1)
			return true;
		else
			return false;
	}
	
	//Check if this item was already spawned as we may have multiple locations with similar items
	bool ItemAlreadyExists(string itemName)
	{
		//Return true if any of our scrapbook items have the same name
		foreach(ScrapbookItem i in scrapbookItems)
		{
			// This compares against ScrapbookItem.name, which holds column 7 (the constructor's
			// second argument), not the display name from column 3.
			if (i.name.Equals(itemName)) return true;
		}
		//Unique item
		return false;
	}

	void Update() 
	{
		//Are we pressing/touching the screen
		bool pressed = false;
		//The direction the camera is moving in (positive/negative Y)
        float distance = 0.0f;
		//Retrieve the position of our mouse in our world camera
		if(Input.GetMouseButtonDown(0)) 
		{
			formerMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}
	
		//Check for pressing
		pressed = Input.GetMouseButton(0);
		//If we're holding down our mouse button
		if(pressed)
		{
			//Get the delta
			distance = formerMousePosition.y - Camera.main.ScreenToWorldPoint(Input.mousePosition).y;
            barParent.position -= Vector3.up * distance;
			//Set our former mouse position to our current one
			formerMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}

		//Bounds checking
		if (recipeBook)
		{
			barParent.localPosition = new Vector3(barParent.localPosition.x,
				                                  Mathf.Clamp(barParent.localPosition.y,
				                                              -33, // minimum scroll is here
				                                              NGUIMath.CalculateAbsoluteWidgetBounds(barParent).size.y * 350f),// recipe bars spawn so far to top
				                                  barParent.localPosition.z);
		}
		else barParent.localPosition = new Vector3(barParent.localPosition.x,
		                                           Mathf.Clamp(barParent.localPosition.y,
		                                                       -33, // minimum scroll is here
		                                                       scrapbookBars.Length / 2 *55),//spawned bars are unrecipey, just take the item length at end :)													   
		                                           barParent.localPosition.z);
	}
	
	//Spawn all of our bars and corresponding textures
	public void UpdateShownItems()
	{
		//clean up all of our items, so we can change the mode if we want
		foreach(ScrapbookBar bar in scrapbookBars)
		{
			//Destroy anything connected to the root object!
			if (bar != null) Destroy(bar.gameObject);
		}
		foreach(RecipeBar bar in recipeBars)
		{
			//destroy all recipes please!
			if (bar != null) Destroy(bar.gameObject);
		}
		foreach(RecipeIndexBar index in indexBars)
		{
			//destroy all index bars please!
			if (index != null) Destroy(index.gameObject);
		}
		//reset height mod
		barParent.localPosition = new Vector3(barParent.localPosition.x,
                                              -33f,//33 was the right position for recipes, but we started spawning all of our stuff at scrapbook scale, so start there
                                              barParent.localPosition.z);
		//Check which mode we are spawning for
		if (!recipeBook)
		{
			indexLabel.text = string.Empty;
			//Scrapbook bars are backed by an array, we're not yet using the recipe lists this way, however
			scrapbookBars =  new ScrapbookBar[scrapbookItems.Count];
			
            for(int i = 0; i < scrapbookBars.Length; i++)
            {
                //Spawn a scrapbook bar
				GameObject ob = Instantiate(barPrefab.gameObject) as GameObject;
                //Get the script
                ScrapbookBar theBar = ob.GetComponent<ScrapbookBar>();
                //Place it in the array
                scrapbookBars[i] = theBar;
                //Make it a child object of the parent
                theBar.transform.parent = barParent;
                //Done the oldskool way, needs a recode
                float offset;
                // Even indices go in the left column, odd ones in the right. Both share the row
                // height i/2, so each row drops by 0.1 in local units.
                if(i%2==0)
                    offset = -0.255f;
                else
                    offset = 0.255f;
                float indexMod = 0.43f - (i/2) * 0.1f;
                theBar.transform.localPosition = new Vector3(offset, indexMod, 0.0f);
                theBar.transform.localScale = new Vector3(0.00104175f, 0.001389f, 0.00287977f);
                //Get an item from our list
                ScrapbookItem item = scrapbookItems[i];
				ob.name = "ScrapbookBar " + item.name;
                //Give the scrapbook its item name
                theBar.item = item;
                //Same for the graphic
                theBar.itemGraphic.spriteName = item.graphicName;
				theBar.itemGraphic.MakePixelPerfect();
				// The sprite is first set to its native pixel size, then halved.
				theBar.itemGraphic.transform.localScale /= 2f;
                //Give it its index
                theBar.number = i;
				// Initialise runs after item is assigned because it reads item.discovered. The
				// discovered branch below then destroys the button that Initialise only hid.
				theBar.Initialise();
				//Pop the button if it's unlocked      
				if(item.discovered)
				{
 					Destroy(theBar.itemButton);
				}
				else
				{
					UISprite graphic = theBar.itemGraphic;
					if(graphic != null)
						graphic.color = Color.black;
				}
                //Set the name and get the graphic loaded
                theBar.itemID = item.name;
                theBar.itemName.text = item.displayName;
            }      
			//Let the tutorial know that the have the full scrapbook
			Camera.main.GetComponent<Tutorial>().RecieveMessage(TutorialMessage.clickedScrapbook);
		}		
		else //Recipe mode
		{
			indexLabel.text = "Contents\n";
			recipeBars = new RecipeBar[scrapbookRecipes.Count];
			indexBars = new RecipeIndexBar[scrapbookRecipeIndexes.Count];
			//too lazy to name it part2
            recipeHeightMod = NGUIMath.CalculateAbsoluteWidgetBounds(indexLabel.transform).size.y; 
			///////////////SPAWNED TWICE BECAUSE YOU CANNOT SCROLL FROM REVERSE ORDER/////////////////
			/// KEEP THIS IN MIND WHEN REMOVING BARS BECAUSE YOU NEED TO KNOW THE CORRECT HEIGHT OF THE PRIOR
			/// SO YOU KNOW WHERE TO SPAWN THE CURRENT
			//first spawn the recipe index
            for (int i = 0; i < scrapbookRecipeIndexes.Count; i++)
            {
                Debug.Log ("spawn number " + i);
                //Spawn a recipe bar
				GameObject ob = Instantiate(indexBarPrefab.gameObject) as GameObject;
				if (ob != null)
				{
					//just need to check if we have it
					bool hasProcessed = false;
					foreach(string s in scrapbookRecipes)
					{
						if (s.Equals(scrapbookRecipeIndexes[i]))
						{
							hasProcessed = true;
							break;
						}
					}
					//get the script
		            RecipeIndexBar theBar = ob.GetComponent<RecipeIndexBar>();
		            //Place it in the array
		            indexBars[i] = theBar;
		            //Make it a child object of the parent
		            theBar.transform.parent = barParent;
					// Every recipe in the CSV gets an index line numbered from 1. Recipes not yet
					// earned are greyed out and lose their button, so they cannot scroll.
					theBar.titleLabel.text = (i + 1) + ".   " + scrapbookRecipeIndexes[i];
					theBar.scrapbook = this;
					if (!hasProcessed)
					{
						theBar.titleLabel.color = new Color(0.5f,0.5f,0.5f,0.5f);
						Destroy(theBar.button.gameObject);
					}
		            //Done the oldskool way, needs a recode
		            float offset = 0;
		            float indexMod = 0.43f - (i) * 0.1f;
		            theBar.transform.localPosition = new Vector3(offset, indexMod, 0.0f);
					//adjust to height mod, but adjust the height mod too!
					theBar.transform.position -= Vector3.up * recipeHeightMod;
					// Each index line pushes the next one down by a third of its label's world
					// height.
					recipeHeightMod+= (NGUIMath.CalculateAbsoluteWidgetBounds(theBar.titleLabel.transform).size.y /3);
					Debug.Log ("height after " + theBar.titleLabel.text + " = " + recipeHeightMod);
				}
				else
				{
					Debug.Log ("missing recipe bar: " + indexBarPrefab + " is null");
				}
			}	
            // The height offset restarts at zero because recipe pages are placed from their own
            // base at local y -2.
            recipeHeightMod = 0f;
			Debug.Log ("height after everything = " +recipeHeightMod);
			///////Then spawn the recipes///////
			for(int i = 0; i < scrapbookRecipes.Count; i++)
            {
				//Spawn a recipe bar
				GameObject ob = Instantiate(Resources.Load("Recipes/" + scrapbookRecipes[i])) as GameObject;
				if (ob != null)
				{

		            //get the script
		            RecipeBar theBar = ob.GetComponent<RecipeBar>();
		            //Place it in the array
		            recipeBars[i] = theBar;
		            //Make it a child object of the parent
		            theBar.transform.parent = barParent;
		            //Done the oldskool way, needs a recode
		            float offset = 0;
		            float indexMod = -2f - (i) * 0.1f;
		            theBar.transform.localPosition = new Vector3(offset, indexMod, 0.0f);
					//adjust to height mod, but adjust the height mod too!
					theBar.transform.position -= Vector3.up * recipeHeightMod;
					//reset scroll distance from recipes to indexes
					for(int k = 0; k < scrapbookRecipeIndexes.Count; k++)
					{
						if (scrapbookRecipes[i].Equals(scrapbookRecipeIndexes[k]))
						{
							// The index button's scroll distance is the world distance from its
							// line to the matching recipe page. It has to be set here, once the
							// page has its final position, which is why the index lines are
							// spawned first.
							indexBars[k].scrollDistance = Vector3.Distance(indexBars[k].transform.position,
							                                               theBar.transform.position);
							break;
						}
					}
					// Pages are stacked by their full measured height, so a taller prefab pushes
					// the following pages further down.
					recipeHeightMod += NGUIMath.CalculateAbsoluteWidgetBounds(theBar.transform).size.y;
					Debug.Log ("height after " + scrapbookRecipes[i] + " = " + recipeHeightMod);
				}
				else
				{
					Debug.Log ("missing recipe: " + scrapbookRecipes[i] + " is null");
				}
			}
		}
	}
	
	//Scroll per button press
	public void Scroll(float distance)
	{
        iTween.MoveTo(barParent.gameObject, iTween.Hash("position", barParent.position + Vector3.up * distance,
                                                        "time", 0.25f, 
                                                        "easetype", iTween.EaseType.easeInOutCirc)); 
	}
	
	//Check whether we have unlocked this item
	public bool IsUnlocked(string itemName)
	{
		return PlayerPrefs.GetInt("FoundItem" + itemName) > 0;
	}

    public long GetTicksToNextUnlock()
    {
        // Positive while waiting, zero or negative once an unlock is allowed. ScrapbookBar treats
        // any value <= 0 as unlocked.
        return nextUnlock.Ticks - DateTime.Now.Ticks;
    }
	
	//Unlock this item!
	public void Unlock(ScrapbookItem item, ScrapbookBar bar)
	{
        // At most one reveal per DAYS_BETWEEN_UNLOCKS. The time is saved and PlayerPrefs.Save is
        // called straight after the found flag, so a restart cannot give a second free reveal.
        if(nextUnlock < DateTime.Now)
        {
    		// Already-found items return quietly, so the timer is not reset and no share prompt
    		// appears.
    		if (!IsUnlocked(item.id))
    		{
    			//Unlock this item
    			PlayerPrefs.SetInt("FoundItem" + item.id, 1);
    			//Visually update the scrapbook item
                item.discovered = true;
                Analytics.Event("Notebook Unlock", "item", item.id);
                lastUnlock = DateTime.Now;
                nextUnlock = new DateTime(lastUnlock.Ticks);
                nextUnlock = nextUnlock.AddDays(DAYS_BETWEEN_UNLOCKS);
                PlayerPrefs.SetString("LastUnlockScrapbookTime", lastUnlock.Ticks.ToString());
                PlayerPrefs.Save();
                //Check, if the scrapbook still includes lockable items
                if(scrapbookItems.Find(a => !a.discovered) != null)
                    Main.instance.ScheduleNotebookNotification();
    			// The share result is routed back to this bar so the bar can show its shared
    			// label.
    			Main.instance.SharePopup("I have just found " + item.displayName + " on Willowbrook: Get Foraging!", Utils.ExtractTexture(bar.itemGraphic),
    			                        (error,result) => UnlockShareCompletionHandler(bar, error, result), null, "Skip");
    		}
        }
	}

    void UnlockShareCompletionHandler(ScrapbookBar bar, string error, object result)
    {
        // On an error only the log is written. No bar update and no dialogue line follow.
        if (error != null)
        {
            Debug.LogError (error);
        }
        else
        {
            if (result == null)
            {
                bar.ShareFail();
            }
            else
            {
                bar.ShareComplete();
                Analytics.Event("Notebook Unlock Share", "item", bar.item.name);
            }
															
            Hugh.instance.SpeakDialogue ("audio_057", HughExpression.happy);
        }
    }
	
	//Switch from scrapbook mode to recipes and vice versa
	public void SwitchRecipes()
	{
		// Flipping the mode rebuilds every bar from scratch and resets the switch buttons.
		recipeBook = !recipeBook;
		currentScrapbookPosition = 0;
		UpdateShownItems();
		SetButtonOverlays();
	}
	
	void SetButtonOverlays()
	{
		// Each overlay is shown for the mode that is active, and only the button for the other
		// mode can be pressed.
		notebookButtonOverlay.SetActive(!recipeBook);
		recipeButtonOverlay.SetActive(recipeBook);
		notebookButton.SetActive(recipeBook);
		recipeButton.SetActive(!recipeBook);
	}

	void GetRecipeList()
	{
		//Initialise lists
		scrapbookRecipes = new List<string>();
		scrapbookRecipeIndexes = new List<string>();
		//Open & parse file
		string listText = Resources.Load<TextAsset>("CSV/Recipes").ToString();
		CSVParser parser = new CSVParser(listText);
		string[] items;
		//Get all the indexes, but only add the recipe to the found list if we've actually earned it
		while ( (items = parser.GetNextLine()) != null)
		{
			scrapbookRecipeIndexes.Add(items[0]);
			// Every recipe row is added to the contents list. Only those with the FoundRecipe flag
			// set to 1 get a page.
			if (PlayerPrefs.GetInt("FoundRecipe" + items[0]) == 1)
			{
				scrapbookRecipes.Add(items[0]);
			}
		}
		Debug.Log ("recipe count is " + scrapbookRecipes.Count);
	}
    
	public void UnloadTextures()
	{
    }
}

//This is a 'unit', corresponding to a single scrapbook position
public class ScrapbookItem
{
	public bool discovered; //discovered or not discovered
	public string name; //This is our item id
	public string displayName; //what you will see in the notebook
	public string location; //location coord for dictionary
	public string graphicName; //graphic to load from resources

    public ScrapbookItem(string newDisplayName, string newName, bool newDiscovered, string newLocation, string newGraphic, string newID)
    {
        discovered = newDiscovered;
        name = newName;
        displayName = newDisplayName;
        location = newLocation;
        graphicName = newGraphic;
        id = newID;
    }
	public string id;

}

//Back button
public class ScrapbookBack : MonoBehaviour
{
	Tutorial tutorial;

    void Start()
    {
        tutorial = Camera.main.GetComponent<Tutorial>();
    }

	void OnClick()
	{
		// A shared 0.5 s debounce through Main.lastButtonPress stops these buttons from firing
		// twice on one tap.
		if(Time.timeSinceLevelLoad < Main.instance.lastButtonPress + 0.5f)    
			return;
		//Start the buttonpress timer
		Main.instance.lastButtonPress = Time.timeSinceLevelLoad;

		SFX.instance.Click ();
		SFX.instance.Woosh();

		//Let the tutorial know that we closed the scrapbook
		tutorial.RecieveMessage(TutorialMessage.closedScrapbook);
		
		//Reactivate search game	
		GameObject sceneScript = GameObject.Find("HiddenObjectGame(Clone)");
		if(sceneScript != null)
		{
			//Get hidden object game script
			HiddenObjectGame game = sceneScript.GetComponent<HiddenObjectGame>();
			//Re-enable it now that we're leaving the notebook
			game.enabled = true;
			game.scoreLabel.text = game.score.ToString();
		}
		//destroy the scrapbook entirely because otherwise it will regenerate all our textures the size we left, which might be huge
		//these useless notebooks are 99% of our loading times!
		if(sceneScript != null && tutorial.tutorialStep == 7)
			Invoke("KillScrapbook", 1f);
		else
			KillScrapbook();		
	}

	void KillScrapbook()
	{
		//kill all textures!
		Scrapbook.instance.UnloadTextures();
		Destroy(Scrapbook.instance.gameObject);
		PlayerPrefs.SetInt("InNotebook", 0);
	}
}

//Scrapbook info bar
public class ScrapbookBar : MonoBehaviour
{
	//All the scripting and reference lovely-ness you'd expect
	public UITexture background;
	public UILabel itemName;
	public UISprite itemGraphic;
	public GameObject itemButton;
    public UILabel sharedLabel;
    public int number;
	public string itemID;
	public ScrapbookItem item;
    public UILabel unlockTimer;
    #pragma warning disable
    private bool locked;

	// Use this for initialization
	public void Initialise()
	{
        // The countdown refreshes once a second. When the waiting time runs out, the button
        // reappears without a rebuild.
        InvokeRepeating("UpdateTimer", 1.0f, 1.0f);
        sharedLabel.gameObject.SetActive(false);
        //Pop the button if it's unlocked      
        if (item.discovered)
        {
            itemButton.SetActive(false);
            unlockTimer.gameObject.SetActive(false);
            if (itemGraphic != null)
                itemGraphic.color = Color.white;
        }
        else
        {
            long ticksRemaining = Scrapbook.instance.GetTicksToNextUnlock();
            if(ticksRemaining <= 0)
            {
                locked = false;
                itemButton.SetActive(true);
                unlockTimer.gameObject.SetActive(false);
            }
            else
            {
                locked = true;
                itemButton.SetActive(false);
                unlockTimer.gameObject.SetActive(true);
                unlockTimer.text = "Can unlock in\n" + Utils.DisplayInterval(ticksRemaining);
            }
            if (itemGraphic != null)
                itemGraphic.color = Color.black;
        }
	}

	//Unlock
	public void Unlock()
	{
		Scrapbook.instance.Unlock(item, this);
        // Initialise runs again so the bar reflects the new discovered state. Each call also adds
        // another repeating UpdateTimer.
        Initialise();
	}

    public void ShareComplete()
    {
        sharedLabel.gameObject.SetActive(true);
    }
    public void ShareFail()
    {
        
    }

    void UpdateTimer()
    {
        if (!item.discovered)
        {
            long ticksRemaining = Scrapbook.instance.GetTicksToNextUnlock();
            if(ticksRemaining <= 0)
            {
                // The locked flag means the button and timer are only toggled when the state
                // changes. The countdown text is still updated every second.
                if(locked)
                {
                    locked = false;
                    itemButton.SetActive(true);
                    unlockTimer.gameObject.SetActive(false);
                }
            }
            else
            {
                if(!locked)
                {
                    locked = true;
                    itemButton.SetActive(false);
                    unlockTimer.gameObject.SetActive(true);
                }
                unlockTimer.text = "Can unlock in\n" + Utils.DisplayInterval(ticksRemaining);
            }
        }
        else
        {
            locked = false;
        }
    }
}



public class ScrapbookButton : MonoBehaviour
{
	//Reference to our game script
	public HiddenObjectGame gameScript;
	public bool openRecipeBook;
	//Our instantiated scrapbook for destruction sake
	GameObject scrapbookInstance;

	//Clicking our scrapbook button
	void OnClick()
	{
		Main main = Main.instance;

		// Opening is refused while a location is loading, and it is also blocked by the fast-tap
		// debounce.
		if (main.loadingALocation) {
			Debug.Log ("don't open while loading location");
			return;
		}

		//Limit fast taps
		if(Time.timeSinceLevelLoad < main.lastButtonPress + 0.5f)    
			return;
		
		//Start the buttonpress timer
		main.lastButtonPress = Time.timeSinceLevelLoad;
		//Close dialogue
		Tutorial.instance.tutorialText.text = string.Empty;
		//Play click noise
		SFX.instance.Click();
		SFX.instance.Woosh();
		//Get the hidden object game script, so we can turn it off
		GameObject sceneScript = GameObject.Find("HiddenObjectGame(Clone)");
		if(sceneScript != null)
		{
			//Get hidden object game script
			gameScript = sceneScript.GetComponent<HiddenObjectGame>();
		}
		//Zero out our score while the notebook is open
		if(gameScript != null && !gameScript.spawnedMagnifier)
		{
			gameScript.scoreLabel.text = string.Empty;
			Analytics.Event("Notebook Opened", "location", gameScript.location.ToString(), "season", gameScript.currentSeason.ToString());
		}

	  //If we're not zoomed in or zooming at the moment
	  if(gameScript == null || !gameScript.spawnedMagnifier)
	  {
	      //Spawn the notebook prefab
			scrapbookInstance = Instantiate(Resources.Load("Prefabs/Scrapbook") as GameObject) as GameObject;
			//Parent it to the camera
			scrapbookInstance.transform.parent = Camera.main.transform;
	    
			//We wait one frame because this is the worst programming practice
			//in the world and I feel terrible
			//We need one frame to make sure the scrapbook stuff loads
			if (openRecipeBook) Invoke ("SwitchToRecipes", 0.05f);

		//for persistence between notebook scene loads :/ not super persistent - gets screwed up with big bang stuff
		PlayerPrefs.SetInt("InNotebook", 1);
	  }
	}
	
	void SwitchToRecipes()
	{
		scrapbookInstance.GetComponent<Scrapbook>().SwitchRecipes();
	}
}

//Check between scrapbooks and recipes
public class ScrapbookSwitchButton : MonoBehaviour
{
	//Reference to our scrapbook script
	public Scrapbook scrapbook;
	//Switch scrapbooks
	void OnClick()
	{
        if(Time.timeSinceLevelLoad < Main.instance.lastButtonPress + 0.5f)    
			return;
		
		//Start the buttonpress timer
		Main.instance.lastButtonPress = Time.timeSinceLevelLoad;
		//Play click noise
		SFX.instance.Click();
		scrapbook.SwitchRecipes();
	}
}

//When we want to unlock an item by its index
public class ScrapbookUnlock : MonoBehaviour
{
	//Just have to push to main.cs
	public ScrapbookBar bar;

	void OnClick()
	{
		SFX.instance.Click();
		//Add any animation to the unlocker here
		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one * 0.001f, 
			                            "time", 0.5f, 
			                            "easetype", iTween.EaseType.easeOutElastic, 
			                            "oncomplete", "DoUnlock")); 
	}

	void DoUnlock()
	{
		bar.Unlock();
	}
}

//Share button
public class ShareButton : MonoBehaviour
{
	//Text to share on various forms of media...
	public Texture2D sharePicture;
	public string shareText;
	
	void OnClick()
	{
		if (Main.instance.loadingALocation) {
			Debug.Log ("don't open while loading location");
			return;
		}

		if(Time.timeSinceLevelLoad < Main.instance.lastButtonPress + 0.5f)    
			return;
		//Start the buttonpress timer
		Main.instance.lastButtonPress = Time.timeSinceLevelLoad;
		
		SFX.instance.Click ();
		SFX.instance.Woosh();
		
		Main.instance.SharePopup(shareText, sharePicture, (a,b) => {return;});
	}
}

//Tee and Cees
public class TermsAndConditions : MonoBehaviour
{
	//Scroll it up and down!
	public Transform text;
	//For draggin
	Vector3 formerMousePosition;
	
	void Start()
	{
	
	}

	void Update()
	{
		if(Input.GetMouseButtonDown(0)) 
		{
			formerMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}
		bool pressed = false;
		float distance = 0.0f;
		pressed = Input.GetMouseButton(0);
		if(pressed)
		{
			distance = formerMousePosition.y - Camera.main.ScreenToWorldPoint(Input.mousePosition).y;
			text.position -= Vector3.up * distance;
			formerMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}
		//Castle walls
		text.localPosition = new Vector3(text.localPosition.x, Mathf.Clamp(text.localPosition.y, 33, 4300), text.localPosition.z);
	}
}
