// The start: plays the Unity player's part. Builds the main scene in code (engine scenes are not written),
// with the fields the scene would set.
using UnityEngine;

public static class MainScene
{
	public static void Build(string prefsFile)
	{
		Host.Reset(prefsFile);

		GameObject cameraObject = new GameObject("Main Camera");
		cameraObject.AddComponent<Camera>();
		Tutorial tutorial = cameraObject.AddComponent<Tutorial>();

		new GameObject("SFX").AddComponent<AudioSource>().gameObject.AddComponent<SFX>();
		new GameObject("Music").AddComponent<AudioSource>().gameObject.AddComponent<Music>();

		// Hugh's collider covers the screen in front of everything, to take the tap that dismisses a line.
		GameObject hughObject = new GameObject("Hugh");
		hughObject.transform.position = new Vector3(0f, 0f, -20f);
		hughObject.AddComponent<AudioSource>();
		BoxCollider tapCatcher = hughObject.AddComponent<BoxCollider>();
		tapCatcher.size = new Vector3(2.7f, 2f, 0.1f);
		tapCatcher.enabled = false;
		Hugh hugh = hughObject.AddComponent<Hugh>();
		hugh.figure = Child(hughObject, "Figure", Vector3.zero).transform;
		hugh.speechLabel = Child(hugh.figure.gameObject, "Speech", new Vector3(0f, -0.6f, 0f)).AddComponent<UILabel>();

		UILabel tutorialText = Child(cameraObject, "TutorialText", new Vector3(0f, -0.6f, -15f)).AddComponent<UILabel>();
		GameObject uiCamera = new GameObject("UI Camera");

		Main main = new GameObject("Main").AddComponent<Main>();
		main.hugh = hugh;
		main.tutorial = tutorial;
		main.uiCam = uiCamera.transform;
		main.locationUnlockLevels = new int[] { 1, 2, 3, 4 };
		main.loadingScreenPrefab = Resources.Load("Prefabs/LoadingScreen") as GameObject;

		tutorial.hugh = hugh;
		tutorial.mainScript = main;
		tutorial.tutorialText = tutorialText;
		tutorial.greenArrow = Resources.Load("Prefabs/GreenArrow") as GameObject;
	}

	static GameObject Child(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		child.transform.localPosition = localPosition;
		return child;
	}
}
