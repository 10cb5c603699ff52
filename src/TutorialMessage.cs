/// <summary>
/// The messages Tutorial.RecieveMessage takes, and the tutorial steps that Main compares with
/// Tutorial.tutorialStep. The value 0, which default(TutorialMessage) matches, is exitedLocation,
/// which no code sends. The garden steps lie past the tutorial's end, so no running step matches them;
/// finishedTutorial is a step the tutorial never stops at, so it never locks every location.
/// </summary>
public enum TutorialMessage {
	exitedLocation = 0,
	messageEnergy = 13,
	finishedTutorial = 14,
	completedTutorial = 15,
	switchedToGarden = 16,
	exitedGarden = 17,
	blowingSeed = 18,
	tutorialStarted = 20,
	pressedPlay,
	pressedKitchen,
	startedGame,
	next,
	clickedInGameItem,
	wonGame,
	clickedScrapbook,
	closedScrapbook,
	clickedHint,
	finishedGame,
	levelledUp,
	changedSeason,
	usedEnergy,
	freeEnergy,
	clickedLockedLocation,
	openedCashMenu,
	showMagnifierTutorial,
	draggedMagnifyingGlass
}
