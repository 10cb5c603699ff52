using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class HiddenObjectGame {
	
	/// <summary>
	/// Runs once PopulateItems has filled itemList: puts the level's items into the scene, lists the first
	/// six words, picks the notebook item and the recipe ingredient to look for and shows their popups.
	/// </summary>
	IEnumerator SpawnItems () {
		// Scrapbook.ItemIsAvailable lists a location's items once it has been visited.
		PlayerPrefs.SetInt("LoadedLevel"+locationName, 1);
		// Easy items always show; medium and hard ones join as the location is replayed.
		playthroughNumber = PlayerPrefs.GetInt(location+"Playthroughs");
		itemsToFind = new SearchOption[itemList.Count];
		int listed = 0;
		for(int i=0;i<itemList.Count;i++) {
			ItemType item = itemList[i];
			bool spawn = spawnAllItems || item.difficulty.Equals("Easy") || UnityEngine.Random.Range(0, maxPlaythroughCount)<playthroughNumber;
			// "x" marks an item in no group, as an empty group does.
			itemsToFind[i] = new SearchOption(item.word, item.groupName.Equals("x") ? string.Empty : item.groupName, spawn);
			if(!spawn) {
				continue;
			}
			SpawnItem(item);
			if(listed<numberOfDisplayedOptions) {
				itemsToFind[i].correctAnswer = true;
				itemsToFind[i].number = listed;
				textBoxLabels[listed].text = item.word;
				listed++;
			}
		}
		for(int box=listed;box<numberOfDisplayedOptions;box++) {
			textBoxLabels[box].text = string.Empty;
			textBoxes[box].SetActiveRecursively(false);
		}
		
		for(int i=0;i<itemList.Count;i++) {
			ItemType item = itemList[i];
			if(!itemsToFind[i].correctAnswer) {
				continue;
			}
			if(itemForScrapbook==null && !item.scrapbookGraphicName.Equals("x") && !item.scrapbookGraphicName.Equals(string.Empty)
				&& PlayerPrefs.GetInt("FoundItem"+item.scrapbookID)!=1) {
				itemForScrapbook = item;
			}
			foreach(Recipe recipe in recipeList) {
				if(recipeToTarget==null && !item.scrapbookID.Equals(string.Empty) && System.Array.IndexOf(recipe.ingredients, item.scrapbookID)>=0
					&& PlayerPrefs.GetInt("FoundRecipe"+recipe.name)!=1 && PlayerPrefs.GetInt("FoundIngredient"+item.scrapbookID+"ForRecipe"+recipe.name)!=1) {
					recipeToTarget = recipe;
					itemForRecipe = item;
				}
			}
		}
		
		atlasList = new List<UIAtlas>();
		while(Main.instance.loadingALocation) {
			yield return null;
		}
		if(itemForScrapbook!=null) {
			findItemPopup = ShowFindPopup("Find the "+itemForScrapbook.word+" for your notebook", itemForScrapbook.scrapbookGraphicName, -1f);
		}
		if(recipeToTarget!=null) {
			findRecipePopup = ShowFindPopup("Find the "+itemForRecipe.word+" for "+recipeToTarget.name, string.Empty, -2f);
			showingRecipePopup = true;
		}
		else if(findItemPopup!=null) {
			showingFindPopup = true;
		}
		else {
			showingStartButton = true;
		}
		// The tutorial's own line opens the level when it sent one on startedGame; otherwise Hugh greets it.
		if(!hugh.blockingInput) {
			hugh.SpeakDialogue("audio_0"+UnityEngine.Random.Range(46, 54), HughExpression.welcoming);
		}
	}
	
	void SpawnItem(ItemType item) {
		GameObject look = Resources.Load(item.meshName) as GameObject;
		GameObject spawned;
		if(look!=null) {
			spawned = Instantiate(look) as GameObject;
		}
		else {
			// The art is missing: a blank placeholder.
			spawned = new GameObject();
			spawned.AddComponent<UITexture>().mainTexture = new Texture2D(64, 64);
			spawned.transform.localScale = new Vector3(0.2f, 0.2f, 1f);
		}
		spawned.name = item.word;
		spawned.AddComponent<Rigidbody>();
		spawned.AddComponent<BoxCollider>();
		spawned.transform.parent = backgroundParent.transform;
		// x and z of the sheet are a point on the screen's plane.
		spawned.transform.position = new Vector3(item.x, item.z, backgroundParent.transform.position.z);
		spawned.transform.localEulerAngles = new Vector3(0f, 0f, item.rotation);
		if(item.mirrorOnX) {
			spawned.transform.localScale = Vector3.Scale(spawned.transform.localScale, new Vector3(-1f, 1f, 1f));
		}
	}
	
	GameObject ShowFindPopup(string text, string spriteName, float z) {
		GameObject popup = Instantiate(findItemPrefab) as GameObject;
		popup.transform.parent = centralScene.transform;
		popup.transform.localPosition = new Vector3(0f, 0f, z);
		popup.transform.Find("Label").GetComponent<UILabel>().text = text;
		UISprite sprite = popup.transform.Find("Sprite").GetComponent<UISprite>();
		if(spriteName.Equals(string.Empty)) {
			sprite.gameObject.SetActive(false);
		}
		else {
			sprite.spriteName = spriteName;
			atlasList.Add(sprite.atlas);
		}
		return popup;
	}
}
